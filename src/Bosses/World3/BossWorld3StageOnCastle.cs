/*
 * Runs the boss stage on the castle: the constructor sets health and starts the spawner in castle
 * mode with the stage-1 settings. Every 10 seconds it throws bombs and an elemental bomb at random
 * fields, damage lowers Health directly, and the stage ends at zero or below.
 */
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3StageOnCastle : BossWorld3Behavior
    {

        private float _timer;
        public BossWorld3StageOnCastle(int player, int team, Field enemyBaseField, BossWorld3Attacks attacks, int maxHealth, BossWorld3 parentScript) : base(player, team, enemyBaseField, attacks, parentScript)
        {
            // Sets both this stage's Health and the parent's MaxHealth to the same value.
            Health = parentScript.MaxHealth = maxHealth;
            parentScript.Spawn.Activate(parentScript.CurrentField, parentScript.MaxUnitsStage1, parentScript.SpawnIntervallStage1, parentScript.SpawnPerIntervallStage1, true);
        }

        public override bool ChangeStageCondition()
        {
            return Health <= 0;
        }
        
        public override void DoBehavior()
        {
            _timer += Time.deltaTime;
            // The timer starts at construction, so the first volley comes 10 seconds into the
            // stage.
            if (_timer >= 10f)
            {
                _timer = 0f;
                AttackScript.ThrowBombsToRandomFields();
                AttackScript.ThrowElementalBombToRandomField();
            }
        }

        public override void Damage(int damage)
        {
            Health -= damage;
        }
    }
}
