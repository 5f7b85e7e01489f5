/*
 * Runs the boss stage on the ground, in which the boss teleports around the map. The constructor
 * sets health and starts the spawner in ground mode at the boss's field with a summon effect
 * there. DoBehavior sets animator triggers: Teleport every 25 seconds or at each lost tenth of
 * health, and Attack when many enemy units surround the boss. The animation events then do the
 * work: teleport moves the boss and restarts the spawner, attack casts a melee spell of
 * CurrentElement, and spellcast releases the spawner's queued units.
 */
using System;
using System.Linq;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3StageOnGround : BossWorld3Behavior
    {
        public float MaxHealth;
        public int TeleportCounter = 0;
        public ElementType CurrentElement;
        public float HealthCounter;
        public float Timer;
        public GameObject AlchemistGameObject;
        private BossWorld3 ParentScript;
        private GameObject SpawnedSummonEffect;
        public BossWorld3StageOnGround(int player, int team, Field enemyBaseField, BossWorld3Attacks attacks, int maxHealth, GameObject alchemistGameObject, BossWorld3 parentScript) : base(player, team, enemyBaseField, attacks, parentScript)
        {
            MaxHealth = Health = parentScript.MaxHealth = maxHealth;
            // Health fraction at which the next damage-driven teleport fires. It drops by 0.1 each
            // time: with MaxHealth 1000 the steps are 900, 800, and so on.
            HealthCounter = 0.9f;
            AlchemistGameObject = alchemistGameObject;
            ParentScript = parentScript;
            SetSpawn();
        }

        public override bool ChangeStageCondition()
        {
            // Removes the summon effect once health is gone, before reporting the stage change.
            if (Health <= 0 && SpawnedSummonEffect)
            {
                UnityEngine.Object.Destroy(SpawnedSummonEffect);
            }
            return Health <= 0;
        }

        private void SetSpawn()
        {
            ParentScript.Spawn.Activate(ParentScript.CurrentField, ParentScript.MaxUnitsStage2, ParentScript.SpawnIntervallStage2, ParentScript.SpawnPerIntervallStage2, false);
            SpawnedSummonEffect = UnityEngine.Object.Instantiate(ParentScript.SummonEffect, ParentScript.CurrentField.transform.position, ParentScript.SummonEffect.transform.rotation);
        }

        public override void DoBehavior()
        {
            if (Health <= 0)
            {
                return;
            }
            Timer += Time.deltaTime;
            // Only one branch runs per frame, so a big hit past several thresholds fires one
            // teleport per frame, each resetting Timer.
            if (Timer >= 25)
            {
                ParentScript.Animator.SetTrigger("Teleport");
                Timer = 0;
            }
            else if (Health <= MaxHealth * HealthCounter)
            {
                ParentScript.Animator.SetTrigger("Teleport");
                Timer = 0;
                HealthCounter -= 0.1f;
            }

            // Counts units of other teams on neighbouring fields; 9 or more sets the Attack
            // trigger again every frame while it holds.
            if (CountOfNearbyBrimerel() > 8)
            {
                ParentScript.Animator.SetTrigger("Attack");
            }
            
            // Integer Range(2, 3) always returns 2, so this draws a new element whenever
            // TeleportCounter is even, its starting value 0 included.
            if (TeleportCounter % UnityEngine.Random.Range(2, 3) == 0)
            {
                // Integer Range(1, 3) yields 1 or 2 before the cast.
                CurrentElement = (ElementType)UnityEngine.Random.Range(1, 3);
            }
        }

        public override void Damage(int damage)
        {
            Health -= damage;
        }

        private int CountOfNearbyBrimerel()
        {
            int count = 0;
            
            foreach (var field in ParentScript.CurrentField.GetNeighbors())
            {
                if (field == null)
                {
                    continue;
                }
                count += field.UnitsOnField.Count(x => x.Team != ParentScript.Team);
            }
            return count;
        }

        private void TeleportToRandomField()
        {
            Field randomField = null;
            // Same rejection loop as crystal placement but without spacing, so the current field
            // may be drawn again.
            while (randomField == null || AiScripts.AIHelpers.IsFieldBase(randomField) ||
                   AiScripts.AIHelpers.IsFieldMountainOrHole(randomField) ||
                   FieldsAroundPlayerBase.Contains(randomField) ||
                   randomField.GetFieldType() == Enumerations.FieldType.WATER)
            {
                int randomN = UnityEngine.Random.Range(0, FieldGeneration.main.n);
                int randomM = UnityEngine.Random.Range(0, FieldGeneration.main.m);
                randomField = FieldGeneration.main.Fields[randomN, randomM];
            }

            // CurrentField is updated before SetSpawn, so Activate restarts the spawner at the new
            // field with a full stage-2 budget.
            ParentScript.CurrentField = randomField;
            AlchemistGameObject.transform.position = randomField.transform.position;

            SetSpawn();
        }

        public override void OnAnimationEvent(string name)
        {
            switch (name)
            {
                case "teleport":
                    // The first smoke uses the old field, because TeleportToRandomField has not
                    // yet changed CurrentField; the second marks the new one.
                    UnityEngine.Object.Instantiate(ParentScript.TeleportSmoke, ParentScript.CurrentField.transform.position, ParentScript.TeleportSmoke.transform.rotation);
                    UnityEngine.Object.Destroy(SpawnedSummonEffect);
                    TeleportToRandomField();
                    UnityEngine.Object.Instantiate(ParentScript.TeleportSmoke, ParentScript.CurrentField.transform.position, ParentScript.TeleportSmoke.transform.rotation);
                    break;
                case "attack":
                    UnityEngine.Object.Instantiate(ParentScript.AttackMagicGameObject, ParentScript.Boss3GameObject.transform.position, ParentScript.AttackMagicGameObject.transform.rotation);
                    AttackScript.CastMeleeAttack(ParentScript.CurrentField, CurrentElement);
                    break;
                case "spellcast":
                    // Units are created here, from the fields the spawner queued when it set the
                    // Spellcast trigger.
                    ParentScript.Spawn.SpawnSpellcastUnits();
                    break;
            }
            ParentScript.Animator.SetTrigger("Idle");
        }
    }
}
