using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for activating a listener when the start menu is vissible and the castle is rotating
    /// </summary>
    public class WaitForPlayerClickCastle : Trigger
    {
        public override bool checkTrigger()
        {
            return finished;
        }

        /// <summary>
        /// Set listener
        /// </summary>
        /// <param name="controller"></param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            // The handler is never removed; clicks that come later will set finished again.
            FindObjectOfType<StartGameScript>().StartNotification += OnCastleClick;
        }

        /// <summary>
        /// Set trigger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sgn"></param>
        private void OnCastleClick(object sender, StartGameScript.StartGameNotification sgn)
        {
            finished = true;
        }
    }
}
