// Stand-in for an audio visualizer plugin (com.rfilkov.visualizer): only named in using lines, so only the namespace is declared.
namespace com.rfilkov.visualizer { internal class Unused { } }
