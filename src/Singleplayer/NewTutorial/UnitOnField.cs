using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for waiting until an unit is on a specific field
    /// </summary>
    public class UnitOnField : Trigger
    {
        // Position of the field that should be triggered if the unit reached the field
        public int FieldN, FieldM;
        // Field that should be triggered
        private Field currentField;

        // Get options for this trigger
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);
            // Read field
            currentField = FieldGeneration.main.GetFields()[FieldN, FieldM];
        }

        /// <summary>
        /// This fires for a unit of any player on the field.
        /// </summary>
        public override bool checkTrigger()
        {
            // Is any unit on the target field
            return currentField.UnitsOnField.Count > 0;
        }
    }
}
