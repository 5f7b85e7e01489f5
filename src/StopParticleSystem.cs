/*
 * Once TimeToDespawn seconds of scaled game time have accumulated, clears and stops this object's
 * ParticleSystem, repeating that every later frame.
 */
using UnityEngine;

namespace Brimerel
{
    public class StopParticleSystem : MonoBehaviour
    {
        public float TimeToDespawn;

        private float accumulator;

        void Update()
        {
            this.accumulator += Time.deltaTime;
            if (this.accumulator >= this.TimeToDespawn)
            {
                ParticleSystem ps = base.GetComponent<ParticleSystem>();
                ps.Clear();
                ps.Stop();
            }
        }
    }
}
