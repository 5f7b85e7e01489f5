using UnityEngine;

namespace Brimerel.UI
{
    /// <summary>
    /// On a second overworld camera that only feeds the menus' background: each frame it renders
    /// goes through the blur material into renderTexture, which BluredImage shows.
    /// </summary>
    public class CustomOverworldBlur : MonoBehaviour
    {
        public Material blurMaterial;
        public RenderTexture renderTexture;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, renderTexture, blurMaterial);
        }
    }
}
