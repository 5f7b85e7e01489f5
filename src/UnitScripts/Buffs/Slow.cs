/*
 * Slows the unit for a set time: Start divides NetworkSpeed by _SlowFactor and tints the unit, and
 * Stop sets speed to Speed times _SlowFactor and tints it white again.
 */
using UnityEngine;

namespace Brimerel.UnitScripts.Buffs
{
    public class Slow : Buff
    {
        int _StartDuration = 15;
        float _SlowFactor = 4;

        public override void Start()
        {
            Duration = _StartDuration;
            this.ElementTyp = Unit.UnitType.Blue;
            this.Typ = BuffManager.BuffTypes.Slowed;
            // With _SlowFactor 4, a unit whose Speed is 8 moves at 2.
            manager.Unit.NetworkSpeed = manager.Unit.Speed / _SlowFactor;
            manager.Unit.UpdateMaterialColor(new Color(0.9f, 2, 3), 0.333f);        
        }
        public override void Stop()
        {
            manager.Unit.NetworkSpeed = manager.Unit.Speed * _SlowFactor;
            manager.Unit.UpdateMaterialColor(Color.white, 1f);
        }
        public override void Update()
        {
            // With Duration 15, the buff queues its removal after 15 seconds; Reset sets Timer
            // back to 0 to restart that count.
            if (Duration != 0)
            {
                Timer += Time.deltaTime;
                if (Timer >= Duration)
                {
                    manager.RemoveBuff(this);
                }
            }
        }
        public override void Reset()
        {
            Timer = 0;
        }
    }
}
