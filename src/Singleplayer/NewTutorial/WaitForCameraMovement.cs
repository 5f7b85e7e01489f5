using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering an event if the player stopped moving
    /// </summary>
    public class WaitForCameraMovement : Trigger
    {
        // Reference to the tutotorial object
        private TutorialController tutorial;

        public override bool checkTrigger()
        {
            // This is true while no automatic camera movement is running, so it fires at once if
            // none was started.
            return !tutorial.AutoCameraMovment;
        }

        /// <summary>
        /// Read reference to the tutorialcontroller
        /// </summary>
        /// <param name="controller">Buildet tutorial</param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            tutorial = controller;
        }
    }
}
