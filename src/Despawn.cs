/*
 * Destroys its object once TimeToDespawn seconds have accumulated over fixed steps; inside
 * FixedUpdate, Time.deltaTime is the fixed step. A value of 0 removes the object on the first
 * step.
 */
using UnityEngine;

namespace Brimerel
{
    public class Despawn : MonoBehaviour
    {
        public float TimeToDespawn;
        private float accumulator = 0;

        void FixedUpdate()
        {
            accumulator += Time.deltaTime;
            if (accumulator >= TimeToDespawn)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
