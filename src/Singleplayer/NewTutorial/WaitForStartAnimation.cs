using UnityEngine;
using Brimerel;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering an event after the player 0 is placed on the map
    /// </summary>
    public class WaitForStartAnimation : Trigger
    {
        // Flag for checking if the animation is finished
        private bool animationFinished;

        public override bool checkTrigger()
        {
            return animationFinished;
        }

        /// <summary>
        /// Connect events for finishing flag
        /// </summary>
        /// <param name="controller"></param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            animationFinished = false;

            // This waits for the next animation event only; an animation that finished before
            // Initialize is missed.
            PlayerController.main.AnimationFinishedEvent += OnStartAnimationFinished;
        }

        /// <summary>
        /// Set finished flag if animation is executed
        /// </summary>
        /// <param name="sender">Signal sender</param>
        /// <param name="e">Signal</param>
        private void OnStartAnimationFinished(object sender, System.EventArgs e)
        {
            animationFinished = true;
        }
    }
}
