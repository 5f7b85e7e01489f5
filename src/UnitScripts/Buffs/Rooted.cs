/*
 * Roots the unit: Start sets isRooted, Stop clears it, and Update queues removal once Timer
 * reaches Duration seconds.
 */
using UnityEngine;

namespace Brimerel.UnitScripts.Buffs
{
    public class Rooted : Buff
    {
        int _StartDuration;
        public override void Start()
        {
            Duration = _StartDuration;
            this.ElementTyp = Unit.UnitType.Green;
            this.Typ = BuffManager.BuffTypes.Rooted;
            manager.Unit.isRooted = true;   
        }
        public override void Stop()
        {
            manager.Unit.isRooted = false;
        }
        /// <summary>
        /// A Duration of zero means no timeout, so this Update never queues the buff for removal.
        /// </summary>
        public override void Update()
        {
            if (Duration != 0)
            {
                Timer += Time.deltaTime;
                if(Timer >= Duration)
                {
                    manager.RemoveBuff(this);
                }
            }                    
        }
        /// <summary>
        /// Restarts the timing without touching Duration.
        /// </summary>
        public override void Reset()
        {
            Timer = 0;
        }
    }
}
