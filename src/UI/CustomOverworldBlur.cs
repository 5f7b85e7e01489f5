using UnityEngine;

namespace Brimerel.UI
{
    /// <summary>
    /// On the overworld camera: each frame is shown unchanged and also drawn through the blur
    /// material into renderTexture, which BluredImage shows behind the menus.
    /// </summary>
    public class CustomOverworldBlur : MonoBehaviour
    {
        public Material blurMaterial;
        public RenderTexture renderTexture;

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, renderTexture, blurMaterial);
            Graphics.Blit(source, destination);
        }
    }
}
