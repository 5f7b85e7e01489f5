// Stand-in for the Unity engine: scenes, loaded by the start program's builders at the end of a frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; }

        public string name { get; }
        public int buildIndex { get; }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.ActiveScene; }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        /// <summary>
        /// A build index outside sceneNames throws here. Unity logs an error instead.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(Engine.sceneNames[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
    }
}
