// Stand-in for the Unity engine: the immediate-mode GUI that OnGUI draws (a rectangle per call, y down).
namespace UnityEngine
{
    public static class GUI
    {
        // True in the frame the mouse button is released over the button's rectangle.
        public static bool Button(Rect position, string text)
        {
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static string TextArea(Rect position, string text) { return text; }
    }
}
