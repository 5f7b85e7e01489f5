using UnityEngine;

namespace Brimerel {
	/// <summary>
	/// Attaches a RectTransform to a 3D object with a camera reference
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class AttachRectTransform : MonoBehaviour {
		private RectTransform rectTransform, canvasRect;
		public Transform parent;
		private Camera camera;
		public bool rescale = true;
		public float cameraReferenceScale = 5;

		/// <summary>
		/// Creation
		/// </summary>
		private void Start() {
			rectTransform = GetComponent<RectTransform>();
			canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
			camera = canvasRect.GetComponent<Canvas>().worldCamera;
		}

		/// <summary>
		/// Update
		/// </summary>
		private void LateUpdate() {
			// Test if the parent is still alive
			if (parent) {
				// The position uses Camera.main, while the scale below uses the canvas world
				// camera.
				var viewportPosition = (Vector2)Camera.main.WorldToViewportPoint(parent.position);

				// Maps the viewport range 0..1 to an offset from the canvas centre. For example, x
				// 0.75 on a canvas 800 wide gives 600 - 400 = 200.
				var worldObjectScreenPosition = new Vector2(
					(viewportPosition.x * canvasRect.sizeDelta.x) - (canvasRect.sizeDelta.x * 0.5f),
					(viewportPosition.y * canvasRect.sizeDelta.y) - (canvasRect.sizeDelta.y * 0.5f));

				//now you can set the position of the ui element
				rectTransform.anchoredPosition = worldObjectScreenPosition;

				// The scale shrinks as the orthographic size grows. Lossy scale 1 at size 10 with
				// reference 5 gives 0.5.
				rectTransform.localScale = (parent.lossyScale / camera.orthographicSize * cameraReferenceScale);
			}
		}
	}
}
