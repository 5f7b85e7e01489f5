/*
 * Fades a mesh in or out by animating its material alpha. Spawn hides the renderer and fades from
 * 0 up to the alpha it had, then assigns the cached material back. Despawn fades from that alpha
 * down to 0 and then destroys the object. SpawnFast shows the mesh at once with no fade. Both
 * fades run in Update on one shared timer, and Despawn cancels a fade-in that is still running.
 */
using UnityEngine;

namespace Brimerel
{
    public class FadeInOut : MonoBehaviour
    {
        public float FadeInTime = 0.2f;
        public float FadeOutTime = 0.2f;
        public MeshRenderer MeshRenderer;

        private float accumulator = 0f;
        /// <summary>
        /// Target alpha of the fade-in and starting alpha of the fade-out, read from the material
        /// in Start and again in Spawn.
        /// </summary>
        private float alphastart;
        private bool isSpawning = false;
        private bool isDespawning = false;
        private Material material;

        void Update()
        {
            if (isSpawning)
            {
                accumulator += Time.deltaTime;

                if (accumulator <= FadeInTime)
                {
                    // SmoothStep eases the alpha from 0 to alphastart; halfway through FadeInTime
                    // it gives alphastart/2.
                    MeshRenderer.material.color = new Color(MeshRenderer.material.color.r, MeshRenderer.material.color.g, MeshRenderer.material.color.b, Mathf.SmoothStep(0f, alphastart, accumulator / FadeInTime));

                    // The renderer, hidden by Spawn, is shown once this frame's alpha has been
                    // written.
                    if (accumulator > 0)
                    {
                        MeshRenderer.enabled = true;
                    }
                }
                else
                {
                    MeshRenderer.sharedMaterial = material;
                    isSpawning = false;
                }
            }

            if (isDespawning)
            {
                accumulator += Time.deltaTime;

                if (accumulator <= FadeOutTime)
                {
                    // With FadeOutTime 0.2, at 0.1 s the eased value is 0.5, so alpha is half of
                    // alphastart.
                    MeshRenderer.material.color = new Color(MeshRenderer.material.color.r, MeshRenderer.material.color.g, MeshRenderer.material.color.b, Mathf.Lerp(alphastart, 0f, Mathf.SmoothStep(0f, 1f, accumulator / FadeOutTime)));
                }
                else
                {
                    Destroy(this.gameObject);
                    isDespawning = false;
                }
            }
        }

        void Start()
        {
            // Also read here so that Despawn has a starting alpha even if Spawn was never called.
            alphastart = MeshRenderer.material.color.a;
            material = MeshRenderer.sharedMaterial;
        }

        public void Spawn()
        {
            alphastart = MeshRenderer.material.color.a;
            material = MeshRenderer.sharedMaterial;
            MeshRenderer.enabled = false;
            accumulator = 0f;
            isSpawning = true;
        }

        public void SpawnFast()
        {
            material = MeshRenderer.sharedMaterial;
            MeshRenderer.enabled = true;
        }

        public void Despawn()
        {
            // Resetting the shared timer and clearing isSpawning lets a despawn interrupt a
            // fade-in partway through.
            accumulator = 0f;
            isSpawning = false;
            isDespawning = true;
        }

    }
}
