using Brimerel.UnitScripts;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering an event if a unit had changed its element
    /// </summary>
    public class UnitGetsElement : Trigger
    {
        // Dictionary of all unit references with the last known form
        Dictionary<Unit, Unit.UnitType> LastUnitTyp = new Dictionary<Unit, Unit.UnitType>();

        /// <summary>
        /// Only player 0's units are watched, and a unit is recorded the first time it is seen.
        /// </summary>
        public override bool checkTrigger()
        {
            // On first call save all unit references
            if (LastUnitTyp.Count == 0)
            {
                foreach (Unit u in Unit.UnitList)
                {
                    // Save only player units
                    if (u.Player == 0)
                    {
                        // When player 0 has no units, the dictionary stays empty and this block
                        // runs again on every call.
                        LastUnitTyp.Add(u, u.Type);
                    }
                }
            }

            // Search for a new element
            foreach (Unit u in Unit.UnitList)
            {
                // Only for player 0
                if (u.Player == 0)
                {
                    // Update new units
                    if (!LastUnitTyp.ContainsKey(u))
                    {
                        // A new unit is recorded with its current type, so it can only fire on a
                        // later change.
                        LastUnitTyp.Add(u, u.Type);
                    }

                    // Is the current form different than the saved one
                    if (LastUnitTyp[u] != u.Type)
                    {
                        // The saved type is never updated, so after one unit changes the trigger
                        // stays true.
                        return true;
                    }
                }
            }


            // Wait longer
            return false;
        }
    }
}
