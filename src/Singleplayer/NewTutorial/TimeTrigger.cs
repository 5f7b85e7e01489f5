using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for waiting a specific time on a tutorial event
    /// </summary>
    public class TimeTrigger : Trigger
    {
        // Interval the tutotrial should wait for the next step
        public float Intervall;

        // Reference for time calculation
        private float startTime;

        public override bool checkTrigger()
        {
            // This uses real time, so pausing or timeScale does not change it; the comparison is
            // strict, so an interval of 0 fires after any time passes.
            return Time.realtimeSinceStartup - startTime > Intervall;
        }

        /// <summary>
        /// Mark the starttime
        /// </summary>
        /// <param name="controller"></param>
        public override void Initialize(TutorialController controller)
        {
            startTime = 0;

            base.Initialize(controller);

            // The start time is set last, after base Initialize, so the interval counts from this
            // point.
            startTime = Time.realtimeSinceStartup;
        }
    }
}
