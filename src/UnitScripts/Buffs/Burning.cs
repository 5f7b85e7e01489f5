/*
 * Damage-over-time buff: it shows the manager's burn effect and deals ability damage once per
 * Interval until its ticks run out.
 */
using UnityEngine;

namespace Brimerel.UnitScripts.Buffs
{
    public class Burning : Buff
    {
        int _Damage = 3;
        int _StartDuration = 5;

        public override void Start()
        {
            Duration = _StartDuration;
            this.ElementTyp = Unit.UnitType.Red;
            this.Typ = BuffManager.BuffTypes.Burning;
            manager.BurnEffect.SetActive(true);

        }
        public override void Stop()
        {
            manager.BurnEffect.SetActive(false);
        }
        /// <summary>
        /// With Interval 1 and 5 ticks of 3 damage, the unit takes 15 damage over about 5 seconds
        /// before the buff queues its removal.
        /// </summary>
        public override void Update()
        {
            Timer += Time.deltaTime;
            if (Timer >= Interval)
            {
                manager.Unit.GiveDamage(_Damage, -1, Enumerations.DamageType.Ability);
                Duration--;
                Timer = 0;
            }
            if(Duration <= 0)
            {
                manager.RemoveBuff(this);
            }
        }
        /// <summary>
        /// Restores the tick count but keeps Timer, so the timing of the next hit does not change.
        /// </summary>
        public override void Reset()
        {
            this.Duration = _StartDuration;
             
        }
    }
}
