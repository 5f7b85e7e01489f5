// Stand-in for the Unity engine: Screen (one fixed size set by the start program) and QualitySettings.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Applied at once here, while Unity switches resolution only after the current frame
            // ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        static int level = 1;
        public static string[] names { get; } = { "Low", "High" };
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = System.Math.Max(0, System.Math.Min(index, names.Length - 1)); }
    }
}
