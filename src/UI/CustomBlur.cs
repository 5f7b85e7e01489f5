using UnityEngine;

namespace Brimerel.UI
{
    /// <summary>
    /// Image effect on the main camera: while enabled, the game behind the pause, victory and
    /// defeat screens is drawn through the blur material.
    /// </summary>
    public class CustomBlur : MonoBehaviour
    {
        public Material blurMaterial;

        public void SetBlur(bool blur)
        {
            enabled = blur;
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, blurMaterial);
        }
    }
}
