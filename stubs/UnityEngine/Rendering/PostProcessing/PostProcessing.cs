// Stand-in for Unity's post-processing package (UnityEngine.Rendering.PostProcessing): only named in using lines, so only the namespace is declared.
namespace UnityEngine.Rendering.PostProcessing { internal class Unused { } }
