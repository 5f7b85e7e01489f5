using UnityEngine;

namespace Brimerel.UI.WorldSelection
{
	public class CameraTilt: MonoBehaviour
	{

        private Quaternion startRotation;
        private Quaternion startGyro;

        [Range(0, 1)]
        public float tabletTiltAmount = 0.05f;

	    // Use this for initialization
	    void Start ()
	    {
            startRotation = transform.rotation;
            // Enabled before the start attitude is read, which a disabled gyroscope does not give.
            Input.gyro.enabled = true;
            startGyro = Input.gyro.attitude;
	    }
	
	    // Update is called once per frame
	    void Update () {
            // The gyroscope is re-enabled each frame.
            Input.gyro.enabled = true;
	        // Rotation is tilt relative to the attitude at start, scaled down by tabletTiltAmount,
	        // then applied on top of the original rotation. At 0.05, tilting the device 20 degrees
	        // turns the camera about 1 degree.
	        transform.rotation = Quaternion.Lerp(Quaternion.identity, Input.gyro.attitude * Quaternion.Inverse(startGyro), tabletTiltAmount) * startRotation;
        }
	}
}
