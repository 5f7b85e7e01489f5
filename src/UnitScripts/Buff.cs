/*
 * Abstract base for timed unit effects run by BuffManager. The manager sets Typ and manager before
 * Start, calls Update every frame, and calls Stop when the buff is removed.
 */
using UnityEngine;

namespace Brimerel.UnitScripts
{
    public abstract class Buff
    {
        protected float Timer = 0;
        protected int Duration = 3;
        protected float Interval = 1;

        public BuffManager.BuffTypes Typ;
        protected Unit.UnitType ElementTyp;

        public bool RemoveFlag = false;

        public BuffManager manager;

        public abstract void Start();
        public abstract void Stop();
        public abstract void Update();
        public abstract void Reset();
    }
}
