using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for firing on the event if a spell was used on a specific field
    /// </summary>
    public class AbilityUsedOnField : Trigger
    {
        // Position of the field on the field grid
        public int FieldN, FieldM;
        // Reference for the field the spell should be used on
        private Field currentField;

        // Save the field the skill should be used
        public override void Initialize(TutorialController controller)
        {
            // Base Initialize clears finished, so using the trigger again means waiting for a new
            // use.
            base.Initialize(controller);

            // Read field
            currentField = FieldGeneration.main.GetFields()[FieldN, FieldM];
        }

        /// <summary>
        /// finished is set only in AbilityAllowed, so the ability code has to ask this trigger
        /// before the step can go on.
        /// </summary>
        public override bool checkTrigger()
        {
            // Was the ability used?
            return finished;
        }

        /// <summary>
        /// Check if the spell was used on the given field
        /// </summary>
        /// <param name="f">Field</param>
        /// <returns>Used on field?</returns>
        public override bool AbilityAllowed(Field f)
        {
            // Is the given field five?
            if (f == currentField)
            {
                finished = true;
                // Only the chosen field is allowed while this trigger is active, and every other
                // use is rejected.
                return true;
            }

            // Prohibit the usage
            return false;
        }
    }
}
