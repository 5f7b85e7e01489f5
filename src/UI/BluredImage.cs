/*
 * RawImage that on Start displays the render texture of a CustomOverworldBlur found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI {
    public class BluredImage : RawImage {
        protected override void Start() {
            base.Start();

            CustomOverworldBlur blur = FindObjectOfType<CustomOverworldBlur>();

            texture = blur.renderTexture;
        }
    }
}
