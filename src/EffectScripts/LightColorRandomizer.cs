/*
 * Makes one random draw at Start that sets a color temperature for the light and shifts the camera
 * background hue to match. Draws below defaultValue lower the hue and draws above it raise the
 * hue. UpdateLight is public and can be called again for a new draw; each draw starts from the
 * camera's original background color.
 */
using UnityEngine;

namespace Brimerel.EffectScripts
{
    public class LightColorRandomizer : MonoBehaviour
    {
        [HideInInspector]
        public float minValue = 2700;
        [HideInInspector]
        public float maxValue = 6500 + 6500 + 4000;
        [HideInInspector]
        public int minLimit = 1000;
        [HideInInspector]
        public int maxLimit = 30000;
        [HideInInspector]
        public float defaultValue = 6000;

        /// <summary>
        /// Largest hue shift on a 0..255 scale. It is divided by 255 to fit the 0..1 hue range that
        /// Color.RGBToHSV returns.
        /// </summary>
        [HideInInspector]
        public float hueMaxOffset = 10f;

        private float hueShift = 0;
        public Light light;
        public Camera camera;

        /// <summary>
        /// Captured in Start so that repeated calls shift from the original hue rather than from
        /// the previous result.
        /// </summary>
        private Color cameraOriginalColor;

        #region MONOBEHAVIOUR METHODS

        void Start()
        {
            cameraOriginalColor = camera.backgroundColor;
            UpdateLight();
        }

        #endregion

        #region PUBLIC METHODS
        public void UpdateLight()
        {
            hueShift = hueMaxOffset / 255f;

            float rand = Random.Range(-1f, 1f);
            float temp;
            Color fogCol;
            float H, S, V;
            Color.RGBToHSV(cameraOriginalColor, out H, out S, out V);

            // Raising the draw to the fourth power makes it non-negative and keeps most results
            // near defaultValue. For example, -0.5 becomes 0.0625, giving (1-0.0625)*3300+2700 ≈
            // 5794.
            if (rand <= 0)
            {
                rand = Mathf.Pow(rand, 4);
                temp = (1 - rand) * (defaultValue - minValue) + minValue;
                fogCol = Color.HSVToRGB(H - hueShift * rand, S, V);
            }
            else
            {
                // A draw of 1 gives maxValue, 17000; a draw of 0.5 gives 0.0625*11000+6000 =
                // 6687.5.
                rand = Mathf.Pow(rand, 4);
                temp = rand * (maxValue - defaultValue) + defaultValue;
                fogCol = Color.HSVToRGB(H + hueShift * rand, S, V);
            }
            // The formula below works in hundreds of kelvin, so 6000 becomes 60.
            Color col = CalculateColorTemperature(temp / 100f);

            light.color = col;
            camera.backgroundColor = fogCol;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Piecewise fit from a temperature in hundreds of kelvin to RGB on a 0..255 scale, split
        /// at 66. For 60, red is 255, green is 99.47*ln 60 - 161.12 ≈ 246, and blue is 138.52*ln 50
        /// - 305.04 ≈ 237.
        /// </summary>
        private Color CalculateColorTemperature(float temp)
        {
            float r = 0;

            if (temp <= 66)
            {
                r = 255;
            }
            else
            {
                r = temp - 60;
                r = 329.698727446f * Mathf.Pow(r, -0.1332047592f);
                r = Mathf.Clamp(r, 0, 255);
            }

            float g = 0;

            if (temp <= 66)
            {
                g = temp;
                g = 99.4708025861f * Mathf.Log(g) - 161.1195681661f;
            }
            else
            {
                g = temp - 60;
                g = 288.1221695283f * Mathf.Pow(g, -0.0755148492f);
            }

            g = Mathf.Clamp(g, 0, 255);

            float b = 0;

            if (temp >= 66)
            {
                b = 255;
            }
            else
            {
                b = temp - 10;
                b = 138.5177312231f * Mathf.Log(b) - 305.0447927307f;
                b = Mathf.Clamp(b, 0, 255);
            }

            Color col = new Color(r, g, b, 255);

            // Dividing by 255 scales all four channels, so alpha ends up at 1.
            return col / 255;
        }

        #endregion
    }
}
