using UnityEngine;

namespace Brimerel.ParticleScripts
{
    /// <summary>
    /// Same idea as ParticleSystemTime, but it leaves child systems out of the simulation.
    /// </summary>
    public class UnscaledTimeParticle : MonoBehaviour {

        private ParticleSystem myParticleSystem;
    
        // Use this for initialization
        void Start () {
            myParticleSystem = GetComponent<ParticleSystem>();
        }
	
        // Update is called once per frame
        private void Update ()
        {
            //manual simulation
            myParticleSystem.Simulate(Time.unscaledDeltaTime, false, false);
        }
    }
}
