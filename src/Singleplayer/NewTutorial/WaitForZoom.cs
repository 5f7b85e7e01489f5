using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering an event after finishing the zoom animation
    /// </summary>
    public class WaitForZoom : Trigger
    {
        // Reference to the tutotorial object
        private TutorialController tutorial;

        public override bool checkTrigger()
        {
            // This is true whenever no automatic zoom is running.
            return !tutorial.AutoCameraZoom;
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
