using UnityEngine;

namespace Brimerel.UnitScripts
{
    // A ghost of a unit that fades out and despawns after a time
    public class GhostScript : MonoBehaviour
    {
        // The material renderer
        public SkinnedMeshRenderer meshRenderer;

        // The time untill ghost despawns
        public float TimeToDespawn = 2.0f;
        // When the ghost should start fading
        public float FadeOffset = 1.5f;

        // The accumulator variable
        private float accumulator = 0.0f;
        // The starting alpha value
        private float alphastart;

        // Unity's function to update every tick
        void Update()
        {
            accumulator += Time.deltaTime;

            // Check whether the ghost should start fading
            if (accumulator >= FadeOffset)
            {
                // Alpha falls linearly from alphastart at FadeOffset to 0 at TimeToDespawn. With
                // start 1, FadeOffset 1.5 and TimeToDespawn 2.0, it is 0.5 at 1.75. TimeToDespawn
                // must be greater than FadeOffset.
                meshRenderer.material.SetFloat("_Alpha", alphastart - (alphastart / (TimeToDespawn - FadeOffset)) * (accumulator - FadeOffset));
            }

            // Check whether to despawn
            if (accumulator >= TimeToDespawn)
            {
                Destroy(gameObject);
            }
        }

        // Unity's function to initialize at start
        void Start()
        {
            // The start value comes from the shared asset, so it is read before the per-instance
            // material copy from Update changes anything.
            alphastart = meshRenderer.sharedMaterial.GetFloat("_Alpha");
        }

        // Called to set the ghost's mesh to the player's unit mesh
        public void ChangeColor(int player, Unit.UnitType element)
        {
            // The player indexes the first dimension of the table and the unit type indexes the
            // second.
            meshRenderer.sharedMesh = Settings.main.PlayerUnitMeshes[player, (int)element];
        }
    }
}
