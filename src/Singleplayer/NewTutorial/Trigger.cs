using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Parent class for all triggers
    /// </summary>
    public abstract class Trigger : ScriptableObject
    {
        // Parent object of this trigger
        public Object Parent;

        // Display name of the trigger
        public string Name = string.Empty;
        // Display color of the trigger
        public Color Color = Color.black;

        // Flag if the tutorial trigger was fired
        protected bool finished;

        // Check if the trigger was fired
        public abstract bool checkTrigger();

        // Next step
        public TutorialStep NextStep;

        // Initialize the tutorial
        public virtual void Initialize(TutorialController controller)
        {
            // Triggers are ScriptableObjects that may be used again, so every subclass has to call
            // this to reset finished.
            finished = false;
        }

        // Return next step
        public virtual TutorialStep GetNextStep()
        {
            return NextStep;
        }

        /// <summary>
        /// Accept all paths
        /// </summary>
        /// <returns>Path accepted?</returns>
        public virtual bool PathAllowed(List<GenerationScripts.Field> path)
        {
            // By default any path or ability is allowed; subclasses can limit what the player may
            // do during a step.
            return true;
        }

        /// <summary>
        /// Accept all ability usages
        /// </summary>
        /// <param name="f">Field of usage</param>
        /// <returns>Usage accepted?</returns>
        public virtual bool AbilityAllowed(GenerationScripts.Field f)
        {
            return true;
        }
    }
}
