using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for combining more than one condition together. Needed for jumping functionalities
    /// </summary>
    public class ConditionTrigger : Trigger
    {
        // List of all connected conditions
        public List<Trigger> Conditions;
        
        // Index of triggered condition
        private int finishedIndex = -1;

        /// <summary>
        /// Check if one condition was triggered and save the trigger
        /// </summary>
        /// <returns>Was any condition triggered?</returns>
        public override bool checkTrigger()
        {
            // Can the addressed conditions be found
            for (int i = 0; i < Conditions.Count; i++)
            {
                // Does the condition exists?
                if (Conditions[i] != null)
                {
                    // Was one condition triggered
                    if (Conditions[i].checkTrigger())
                    {
                        // Save index
                        finishedIndex = i;
                        // The first condition in list order wins when several fire in the same
                        // frame.
                        return true;
                    }
                }
            }

            // Wait longer
            return false;
        }

        /// <summary>
        /// Initialize all conditions
        /// </summary>
        /// <param name="controller">Tutorialsystem</param>
        public override void Initialize(TutorialController controller)
        {
            base.Initialize(controller);

            // Initialize all conditions
            foreach (Trigger t in Conditions)
            {
                // Empty entries are skipped, as in checkTrigger.
                if (t != null)
                {
                    t.Initialize(controller);
                }
            }

            // Reset index
            finishedIndex = -1;
        }

        /// <summary>
        /// Datarelay
        /// </summary>
        /// <returns>The triggered step the tutorial should jump</returns>
        public override TutorialStep GetNextStep()
        {
            // This is only valid after checkTrigger has returned true; while finishedIndex is
            // still -1, the index is out of range.
            return Conditions[finishedIndex].NextStep;
        }
    }
}
