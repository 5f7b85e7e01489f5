/*
 * Shakes a camera for a short burst. shakeCamera records the camera's current position and
 * rotation and sets the intensity. Each Update then jitters both around that origin while the
 * intensity falls by a fixed step, and restores the origin once it reaches zero. OnBaseDestroyed
 * starts a shake on the main camera.
 */
using UnityEngine;
using Brimerel.BaseScripts;

namespace Brimerel.CameraScripts
{
    public class ShakeCameraScript : MonoBehaviour
    {
        GameObject CameraToShake;
        Vector3 originPosition;
        Quaternion originRotation;
        /// <summary>
        /// Zero by default, so Update does nothing until shakeCamera is called.
        /// </summary>
        float shake_intensity;
        float shake_decay;

        void Update()
        {
            shakeCameraUpdate();
        }

        void OnBaseDestroyed(Base destroyedBase)
        {
            shakeCamera(Camera.main.gameObject);
        }

        public void shakeCamera(GameObject Camera)
        {
            originPosition = Camera.transform.position;
            originRotation = Camera.transform.rotation;
            CameraToShake = Camera;
            shake_intensity = .05f;
            // Starting at 0.05 and falling by 0.003 per frame, the shake lasts about 17 frames.
            shake_decay = 0.003f;
            
        }

        void shakeCameraUpdate()
        {
            if (shake_intensity > 0)
            {
                CameraToShake.transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
                // Adds up to ±0.01 (intensity times 0.2) to each raw quaternion component.
                CameraToShake.transform.rotation = new Quaternion(
                originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
                originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
                shake_intensity -= shake_decay;

                // Leaves the camera where it was when the shake began, overriding any other
                // movement made during the shake.
                if (shake_intensity <= 0)
                {
                    CameraToShake.transform.position = originPosition;
                    CameraToShake.transform.rotation = originRotation;
                }

            }
        }
    }
}
