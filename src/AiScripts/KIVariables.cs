/*
 * Bundles a strategy's team, player, start field, current base and field lists into one object.
 * The constructor only stores the given references, so the lists stay shared with the caller.
 * FindSpecialField reads the start field, the base's field and both lists.
 */
using System.Collections.Generic;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;

namespace Brimerel.AiScripts
{
    /// <summary>
    /// What AIHelpers.FindSpecialField needs to know of a strategy.
    /// </summary>
    public class KIVariables
    {
        public int Team;
        public int Player;
        public Field StartField;
        public Base CurrentBase;
        public List<Field> SpecialFields;
        public List<Field> DefenseFields;

        public KIVariables(int team, int player, Field startField, Base currentBase, List<Field> specialFields, List<Field> defenseFields)
        {
            Team = team;
            Player = player;
            StartField = startField;
            CurrentBase = currentBase;
            SpecialFields = specialFields;
            DefenseFields = defenseFields;
        }
    }
}
