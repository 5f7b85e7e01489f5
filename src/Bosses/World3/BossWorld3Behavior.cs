/*
 * The base for the boss's per-stage logic. BossWorld3 polls ChangeStageCondition and runs
 * DoBehavior each frame, sends every hit to Damage and passes animation event names to
 * OnAnimationEvent. After each frame it copies Health back; Health starts at 100 unless a stage
 * sets it.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.GenerationScripts;

namespace Brimerel.Bosses.World3
{
    public abstract class BossWorld3Behavior
    {
        public int Player;
        public int Team;

        public int Health = 100;
        public List<Field> FieldsAroundPlayerBase;

        public BossWorld3Attacks AttackScript;
        private BossWorld3 ParentScript;

        protected BossWorld3Behavior(int player, int team, Field playerBaseField, BossWorld3Attacks attacks, BossWorld3 parentScript)
        {
            Player = player;
            Team = team;
            FieldsAroundPlayerBase = playerBaseField.GetNeighbors().ToList();
            AttackScript = attacks;
            ParentScript = parentScript;
        }

        public abstract bool ChangeStageCondition();
        public abstract void DoBehavior();
        public abstract void Damage(int damage);

        public virtual void OnAnimationEvent(string name)
        {

        }
    }
}
