/*
 * Spawns one random prototype per frame at a point inside a cube whose half-width is the
 * SphereCollider radius around this object, until maxobjects exist; then it waits 100 frames,
 * destroys them all and starts over.
 */
using System;
using UnityEngine;

namespace Brimerel
{
    public class PhysicsSpawner : MonoBehaviour
    {
        public GameObject[] prototypes;

        /// <summary>
        /// Read only in Start, where it fixes the array size.
        /// </summary>
        public int maxobjects = 500;
        private GameObject[] spawned;
        private int counter;
        private System.Random random = new System.Random();

        // Use this for initialization
        void Start()
        {
            spawned = new GameObject[maxobjects];
        }

        // Update is called once per frame
        void Update()
        {

            if (spawned == null)
                return;

            if (counter < spawned.Length)
            {
                float radius = GetComponent<SphereCollider>().radius;

                // Needs a non-empty prototypes array.
                int randI = random.Next(0,prototypes.Length);

                GameObject temp = Instantiate(prototypes[randI]);
                temp.transform.position = transform.position + new Vector3(
                    (float) (random.NextDouble() * 2.0 - 1.0) * radius,
                    (float) (random.NextDouble() * 2.0 - 1.0) * radius,
                    (float) (random.NextDouble() * 2.0 - 1.0) * radius);

                spawned[counter] = temp;
            }
            else if (counter >= (spawned.Length + 100))
            {
                // With maxobjects 500, counters 0 to 499 spawn, 500 to 599 idle, and at 600 every
                // object is destroyed.
                for (int i = 0; i < spawned.Length; i++)
                {
                    Destroy(spawned[i]);
                }
                // The increment below starts the next cycle at slot 0.
                counter = -1;
            }
            counter++;
        }
    }
}
