using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for ending the tutorial on startup
    /// </summary>
    public class ExitTrigger : Trigger
    {
        public string Key;
        public string Value;

        // Save result of first test for follow up actions
        private bool exit;

        public override bool checkTrigger()
        {
            // This fires at once; its only effect is choosing the next step.
            return true;
        }

        /// <summary>
        /// Check if the tutotrial should be ended
        /// </summary>
        /// <param name="controller"></param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            // Was a test name defined
            if (PlayerPrefSave.ExistsCustomTutorialVariable(Key) && PlayerPrefSave.GetValueForCustomTutorialVariable(Key) == Value)
            {
                exit = true;
                // The exit happens only when the saved value matches Value exactly; a missing key
                // always continues the tutorial.
                return;
            }

            // Test failed
            exit = false;
        }

        /// <summary>
        /// Get next step
        /// </summary>
        /// <returns></returns>
        public override TutorialStep GetNextStep()
        {
            // Overwrite following step for stopping the tutorial
            if (exit)
                return null;

            // Regular tutorial goto
            return base.GetNextStep();
        }
    }
}
