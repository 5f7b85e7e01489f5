/*
 * Gives a decorative object a random orientation, then makes it bob vertically around its start
 * position while it spins about its local Y axis.
 */
using UnityEngine;

namespace Brimerel
{
    public class BackgroundRock : MonoBehaviour
    {
        private float timer;

        public float rotationSpeed = 1;
        public float wobbleSpeed = 0.01f;
        public float wobbleHeight = 10;

        private Vector3 startPosition;

        // Use this for initialization
        void Start()
        {
            // A random phase keeps several rocks from bobbing in step.
            timer = Random.Range(0f, 100f);
            startPosition = transform.localPosition;

            transform.rotation = Random.rotation;
        }

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;

            // With wobbleSpeed 0.01, one bob lasts 100 seconds and reaches wobbleHeight units
            // above and below the start; it uses scaled time, so it halts when the game is paused.
            transform.localPosition = startPosition + Vector3.up * Mathf.Sin(timer * Mathf.PI * 2 * wobbleSpeed) * wobbleHeight;

            transform.rotation *= Quaternion.Euler(0, Time.deltaTime * rotationSpeed, 0);
        }
    }
}
