/*
 * Turns this object to face the main camera. Start records its starting rotation and faces the
 * camera once; Update repeats the facing only when continuousUpdate is set.
 */
using UnityEngine;

namespace Brimerel
{
    public class CustomBillboard : MonoBehaviour
    {
        public bool lockX;
        public bool lockY;
        public bool lockZ;

        public bool continuousUpdate;

        /// <summary>
        /// Public, but overwritten in Start with the transform's rotation. It is combined with the
        /// facing rotation by multiplying it on the left.
        /// </summary>
        public Quaternion startRotation;

        void Start()
        {
            startRotation = transform.rotation;
            ApplyBillboard();
        }

        void Update()
        {
            if (continuousUpdate)
            {
                ApplyBillboard();
            }
        }

        void ApplyBillboard()
        {
            // The locked axes add up into one vector, and the direction to the camera loses its
            // component along that vector. With only lockY set, the vertical part is removed, so
            // the object turns only about the vertical axis.
            Vector3 lockOrientation = new Vector3(0, 0, 0);
            if (lockX)
            {
                lockOrientation += (Vector3.right);
            }
            if (lockY)
            {
                lockOrientation += (Vector3.up);
            }
            if (lockZ)
            {
                lockOrientation += (Vector3.forward);
            }

            if (lockOrientation != Vector3.zero)
            {
                transform.rotation = startRotation * Quaternion.LookRotation(
                    Vector3.ProjectOnPlane((Camera.main.transform.position - transform.position).normalized, lockOrientation),
                    Vector3.up);
            }
            else
            {
                transform.rotation = startRotation * Quaternion.LookRotation(
                (Camera.main.transform.position - transform.position).normalized,
                Vector3.up);
            }
        }
    }
}
