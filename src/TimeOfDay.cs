/*
 * Drives a day cycle from the static daytime value, which all instances share. Each frame Update
 * maps daytime through the gradient to set the sun's colour and rotation, tints the skybox and
 * global sky colours, and places and fades a sunshaft renderer relative to the main camera.
 * SetTime moves the shared offset, so it shifts the cycle for every instance at once.
 */
using UnityEngine;

namespace Brimerel {
    public class TimeOfDay : MonoBehaviour {

        private static float offset = 0.35f;
        private static float minutesPerDay = 4f;


        /// <summary>
        /// Fraction of the day in [0,1). At 4 minutes per day a cycle lasts 240 s, so at Time.time
        /// 60 the value is (60/240 + 0.35) % 1 = 0.6.
        /// </summary>
        public static float daytime {
            get {
                return ((Time.time / (minutesPerDay*60f)) + offset) % 1f;
            }
        }

        public Gradient gradient;
        public Light sun;
        public bool affectSkyboxLighting = true;
        public bool useSkyboxColors = true;
        public MeshRenderer sunshafts;
        public float sunshaftsDiagonalLength = 1f;
        public float sunshaftsMaxAlpha = 0.5f;
        public Color colorTop, colorBottom;

        void Awake() {
            if (useSkyboxColors) {
                // The material is cloned, so the SetColor calls in Update change only this runtime
                // copy. Its original colours are kept as the base that gets tinted.
                RenderSettings.skybox = Instantiate(RenderSettings.skybox);
                colorTop = RenderSettings.skybox.GetColor("_TopColor");
                colorBottom = RenderSettings.skybox.GetColor("_BottomColor");
                Shader.SetGlobalColor("_TopSkybox", colorTop);
                Shader.SetGlobalColor("_BottomSkybox", colorBottom);
            }

        }

        /// <summary>
        /// Shifts offset so that daytime equals time from now on: with daytime 0.6 at Time.time 60,
        /// SetTime(0.2) gives offset -0.05, and (0.25 - 0.05) % 1 = 0.2.
        /// </summary>
        public static void SetTime(float time) {
            offset = time - daytime + offset;
        }

        void Update() {
            Color sunlight = gradient.Evaluate(daytime % 1);

            if(sun!=null) {
                // The light swings sideways with sin over the cycle. It points down most steeply
                // (y -1) at daytime 0 and least (y -0.5) at 0.5, with z fixed at 1.
                sun.transform.localRotation = Quaternion.LookRotation(new Vector3(Mathf.Sin(daytime * Mathf.PI * 2), Mathf.Lerp(-0.5f, -1f, (Mathf.Cos(daytime * Mathf.PI * 2) / 2) + 0.5f), 1).normalized);
                sun.color = sunlight;
            }

            if(affectSkyboxLighting) {
                // The tint is two thirds gradient colour and one third its grey value, multiplied
                // onto the colours captured in Awake.
                Color topColor = colorTop * Color.Lerp(Color.white * sunlight.grayscale, sunlight, 0.666f);
                Color bottomColor = colorBottom * Color.Lerp(Color.white * sunlight.grayscale, sunlight, 0.666f);
                RenderSettings.skybox.SetColor("_TopColor", topColor);
                RenderSettings.skybox.SetColor("_BottomColor", bottomColor);
                Shader.SetGlobalColor("_TopSkybox", topColor);
                Shader.SetGlobalColor("_BottomSkybox", bottomColor);

            }

            if(sunshafts) {
                // Half diagonal of the orthographic view: for size 10 and aspect 16/9, sqrt(100 +
                // 17.78²) ≈ 20.4 units.
                float diagonalScreenSize = Mathf.Sqrt(Camera.main.orthographicSize * Camera.main.orthographicSize + Mathf.Pow(Camera.main.aspect * Camera.main.orthographicSize, 2f));
                // Swept about z from 120° at daytime 0 to -120° at 1 at that radius, keeping the
                // shafts' own z.
                sunshafts.transform.localPosition = Quaternion.Euler(0, 0, Mathf.Lerp(120, -120, daytime))
                    * (new Vector3(0, diagonalScreenSize * sunshaftsDiagonalLength, sunshafts.transform.localPosition.z));

                sunshafts.transform.localScale = Vector3.one * Camera.main.orthographicSize * 4;

                float rayMultiplafier = 1.4f;
                // Alpha grows with zoom up to orthographicSize 25 and with time of day: 1 - |2.8d
                // - 1.4|^4 peaks at d 0.5 and is clamped to 0 below about 0.143 and above about
                // 0.857.
                sunshafts.material.SetColor("_TintColor", (Color.Lerp(Color.white, sunlight, 0.5f) * Mathf.Clamp01(Camera.main.orthographicSize / 25f) * sunshaftsMaxAlpha)
                    * Mathf.Clamp01(1 - Mathf.Pow(Mathf.Abs(daytime * 2 * rayMultiplafier - rayMultiplafier), 4)));
        
            }




        }
    }
}
