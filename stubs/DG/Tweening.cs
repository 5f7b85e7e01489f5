// Stand-in for DOTween (DG.Tweening): only named in using lines, so only the namespace is declared (a namespace needs a type to be seen from another assembly).
namespace DG.Tweening { internal class Unused { } }
