/*
 * Steers a free camera each frame: dragging with the left mouse button turns it, the movement axes
 * move it along its own forward and right, and the scroll wheel moves it along its up axis.
 */
using UnityEngine;

namespace Brimerel
{
    public class FlyCam : MonoBehaviour
    {
        public float rotationX;
        public float rotationY;
        public float lookSpeed = 5.0f;
        public float moveSpeed = 1.0f;

        // Update is called once per frame
        void Update()
        {
            if (Input.GetMouseButton(0))
            {
                rotationX += Input.GetAxis("Mouse X") * lookSpeed;
                rotationY += Input.GetAxis("Mouse Y") * lookSpeed;
                rotationY = Mathf.Clamp(rotationY, -90.0f, 90.0f);
            }
            // Rotation is rebuilt from the summed angles every frame, yaw about world up and then
            // pitch, which is clamped to ±90 so the view never flips over.
            transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
            transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

            transform.position += transform.forward * moveSpeed * Input.GetAxis("Vertical");
            transform.position += transform.right * moveSpeed * Input.GetAxis("Horizontal");
            transform.position += transform.up * 3 * moveSpeed * Input.GetAxis("Mouse ScrollWheel");
        }

    }
}
