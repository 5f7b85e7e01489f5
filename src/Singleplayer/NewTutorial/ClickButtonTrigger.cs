using Brimerel.Enumerations;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for trigger the button listener connection
    /// </summary>
    public class ClickButtonTrigger : Trigger
    {
        // Target of the listener
        public TutorialActionTargetType TargetType;
        /// <summary>
        /// Only the first object that matches is used, and it must have a Button component.
        /// </summary>
        public string Target;

        public override bool checkTrigger()
        {
            return finished;
        }

        /// <summary>
        /// Connect the button click event with the trigger
        /// </summary>
        /// <param name="controller">Controller with all the connections</param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            GameObject buttonObject = TutorialStep.GetTarget(TargetType, Target, controller)[0];

            // The listener is never removed, so a later click can set finished again after a new
            // Initialize.
            buttonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnButtonClick();
            });
        }

        /// <summary>
        /// Forward einvokation
        /// </summary>
        public void OnButtonClick()
        {
            finished = true;
        }
    }
}
