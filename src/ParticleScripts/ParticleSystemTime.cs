/*
 * Advances the particle system by unscaled frame time after each update, so it keeps playing when
 * Time.timeScale is slowed or zero.
 */
using UnityEngine;

namespace Brimerel.ParticleScripts
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemTime : MonoBehaviour
    {

        ParticleSystem ps;

        void Awake()
        {
            ps = GetComponent<ParticleSystem>();
        }

        void LateUpdate()
        {
            ps.Simulate(Time.unscaledDeltaTime,true,false);
        }
    }
}
