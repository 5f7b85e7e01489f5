using UnityEngine;

namespace Brimerel
{
    /// <summary>
    /// Runs the whole camera image through mat after rendering; mat must be set.
    /// </summary>
    public class FullscreenShader : MonoBehaviour
    {
        public Material mat;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest, mat);
        }
    }
}
