// Stand-in for the Unity engine: GUI, the immediate-mode UI. Nothing is drawn, so no button is ever
// pressed and a text area keeps its text.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static string TextArea(Rect position, string text) { return text; }
    }
}
