using Brimerel.BaseScripts;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering a specific tutorial event on lightning
    /// </summary>
    public class LightningTrigger : Trigger
    {
        // Player that should lightn
        public int Player;

        public override bool checkTrigger()
        {
            return finished;
        }

        /// <summary>
        /// Wait for the first lightning from the dummy player 
        /// </summary>
        /// <param name="controller">Controller with all the connections</param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            // Connect lightning notification
            foreach (Base b in Base.BaseList)
            {
                if (b.Player == Player)
                {
                    // Every base of Player whose children include a Turret is connected; there is
                    // no check for a missing Turret.
                    b.transform.GetComponentInChildren<Turret>().LightningNotification += Notify;
                }
            }
        }

        /// <summary>
        /// Forwarding notification to the writeable flag
        /// </summary>
        private void Notify()
        {
            // Any notification from any of these turrets completes the trigger.
            finished = true;
        }
    }
}
