using UnityEngine;

namespace Brimerel.Utility {
    public class LightMovement : MonoBehaviour
    {


        public float Speed = 200;
        // Use this for initialization
        void Start ()
        {

        }

        // Update is called once per frame
        void Update ()
        {
            // Speed is in degrees per second around world up; deltaTime keeps the rate independent
            // of frame rate.
            transform.Rotate( Vector3.up * Time.deltaTime * Speed, Space.World);
        }
    }
}
