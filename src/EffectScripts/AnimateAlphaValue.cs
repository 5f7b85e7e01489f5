/*
 * Flickers the alpha of this mesh's material. Start gives it a random alpha between MinAlpha and
 * 1, and each Update moves the alpha a Speed fraction of the way toward a fresh random target.
 */
using UnityEngine;


namespace Brimerel.EffectScripts
{
    public class AnimateAlphaValue : MonoBehaviour
    {
        public float MinAlpha = 0.5f;
        public float Speed = 0.25f;

        private Material mat;
        private Color col;
        private Color newCol;

        void Start()
        {
            // Renderer.material gives this renderer its own copy of the material, so other objects
            // sharing the asset don't flicker with it.
            mat = GetComponent<MeshRenderer>().material;
            col = mat.GetColor("_Color");
            newCol = col;

            float start = Random.Range(MinAlpha, 1f);

            newCol.a = start;

            mat.SetColor("_Color", newCol);
        }

        void Update()
        {
            mat.SetColor("_Color", calcColor());
        }

        private Color calcColor()
        {
            float desired = Random.Range(MinAlpha, 1f);

            // For example, alpha 0.8, target 0.6 and Speed 0.25 give 0.75. The step is applied per
            // frame.
            newCol.a = Mathf.Lerp(newCol.a, desired, Speed);

            return newCol;
        }
    }
}
