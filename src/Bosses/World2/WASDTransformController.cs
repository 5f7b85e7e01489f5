/*
 * Moves this object forward or back along its facing with W and S at Speed units per second. While
 * the right mouse button is held, mouse movement turns it: X yaws and Y pitches, scaled by
 * RotationSpeed.
 */
using UnityEngine;

namespace Brimerel.Bosses.World2
{
    public class WASDTransformController : MonoBehaviour
    {
        private Transform trans;

        public float Speed = 2;
        public float RotationSpeed = 2;

        // Use this for initialization
        void Start()
        {
            trans = GetComponent<Transform>();
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKey(KeyCode.W))
            {
                trans.position += trans.forward * Speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.S))
            {
                trans.position -= trans.forward * Speed * Time.deltaTime;
            }

            if (Input.GetMouseButton(1))
            {
                if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
                {
                    Vector3 rot = transform.localEulerAngles;

                    rot.y += Input.GetAxis("Mouse X") * RotationSpeed;
                    // Subtracting Mouse Y pitches the object up when the mouse moves up, since a
                    // positive x rotation tilts the forward axis down.
                    rot.x -= Input.GetAxis("Mouse Y") * RotationSpeed;

                    transform.localEulerAngles = rot;
                }
            }
        }
    }
}
