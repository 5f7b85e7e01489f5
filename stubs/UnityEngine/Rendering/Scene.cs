// Stand-in for the Unity engine: Light, TextMesh, RenderSettings, Graphics (values kept, nothing drawn).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Graphics
    {
        // Copies an image on the graphics card with a shader; nothing is drawn here.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
