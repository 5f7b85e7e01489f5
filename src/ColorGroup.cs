/*
 * Tints every UI Graphic under this object. Start caches each graphic's original color, and
 * LateUpdate multiplies those cached colors by color whenever color has changed since the last
 * write.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel
{
    public class ColorGroup : MonoBehaviour
    {
        private Graphic[] graphics;
        private Color[] colors;

        public Color color = Color.white;
        /// <summary>
        /// Starts out different from the default white, so the first LateUpdate applies the tint.
        /// </summary>
        private Color oldColor = new Color(1, 1, 25668f, 1);

        void Start()
        {
            graphics = GetComponentsInChildren<Graphic>();
            colors = new Color[graphics.Length];
            for (int i = 0; i < graphics.Length; ++i)
            {
                colors[i] = graphics[i].color; // cache
            }

            // update
            LateUpdate();
        }

        void LateUpdate()
        {
            if (color != oldColor)
            {
                // Multiplies the cached original rather than the current color, so repeated
                // changes don't compound; white leaves the originals unchanged.
                for (int i = 0; i < graphics.Length; ++i)
                    graphics[i].color = colors[i] * color;
                oldColor = color;
            }
        }
    }
}
