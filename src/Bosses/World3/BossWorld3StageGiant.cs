/*
 * Runs a boss stage in which the boss cannot be damaged directly and its health is the combined
 * health of crystals placed on the map. The constructor places the crystals at spaced-out random
 * fields and sets the parent's MaxHealth to crystal health times crystal count. Each frame
 * DoBehavior sums the crystals' health into Health and, on a timer, sets the Spellcast trigger.
 * The matching animation event throws a rock either at a random field or at a random enemy unit.
 * The stage ends once the crystal total drops to zero or below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3StageGiant : BossWorld3Behavior
    {
        public GameObject CrystalGameObject;
        public int NumberOfCrystals;
        public int CrystalHealth;

        private float _timer;
        /// <summary>
        /// Drawn once, on the first DoBehavior; it is never reset to 0, so every later throw uses
        /// the same interval.
        /// </summary>
        private float _bombThrowTime;
        public float BombThrowTimeLower = 4f;
        public float BombThrowTimeUpper = 6f;
        private BossWorld3 ParentScript;
        /// <summary>
        /// Exclusion set for crystal spacing: each crystal field, its neighbours and their
        /// neighbours. It can hold duplicates.
        /// </summary>
        private readonly List<Field> _crystaFieldsWithNeighbors = new List<Field>();
        /// <summary>
        /// Static, so the list is shared across instances and outlives this stage; each fight's
        /// giant stage starts it anew.
        /// </summary>
        public static List<BossWorld3Crystal> Crystals = new List<BossWorld3Crystal>();
        public BossWorld3StageGiant(int player,
            int team,
            Field enemyBaseField,
            BossWorld3Attacks attacks,
            GameObject crystalGameObject,
            int crystalHealth,
            BossWorld3 parentScript,
            int numberOfCrystals = 3)
            : base(player, team, enemyBaseField, attacks, parentScript)
        {
            CrystalGameObject = crystalGameObject;
            NumberOfCrystals = numberOfCrystals;
            CrystalHealth = crystalHealth;
            // Example: crystalHealth 100 and 3 crystals give MaxHealth 300.
            parentScript.MaxHealth = crystalHealth*numberOfCrystals;
            ParentScript = parentScript;
            DeployCrystals();
        }

        public override bool ChangeStageCondition()
        {
            return Health <= 0;
        }

        public override void DoBehavior()
        {
            // Recomputed from the crystals every frame, which is why the empty Damage override has
            // no effect on this stage.
            Health = Crystals.Sum(x => x.Health);
            _timer += Time.deltaTime;
            if (_bombThrowTime == 0)
            {
                // Unity's float Range draws between the lower and upper bound, both included.
                _bombThrowTime = UnityEngine.Random.Range(BombThrowTimeLower, BombThrowTimeUpper);
            }

            if (_timer > _bombThrowTime)
            {
                _timer = 0;
                ParentScript.Animator.SetTrigger("Spellcast");
            }
        }

        public override void Damage(int damage)
        {
        }

        private void DeployCrystals()
        {
            // The static list is emptied before refilling so crystals from an earlier giant stage
            // are not summed.
            Crystals.Clear();
            for (int i = 0; i < NumberOfCrystals; i++)
            {
                Field randomField = null;
                // Keeps drawing random fields until one is not a base, mountain, hole, water, next
                // to the player base, or within two rings of an earlier crystal. There is no cap
                // on attempts.
                while (randomField == null || AiScripts.AIHelpers.IsFieldBase(randomField) ||
                       AiScripts.AIHelpers.IsFieldMountainOrHole(randomField) ||
                       FieldsAroundPlayerBase.Contains(randomField) ||
                       randomField.GetFieldType() == Enumerations.FieldType.WATER || 
                       _crystaFieldsWithNeighbors.Contains(randomField))
                {
                    // The integer Range excludes its upper bound, so the indices stay within
                    // 0..n-1 and 0..m-1.
                    int randomN = UnityEngine.Random.Range(0, FieldGeneration.main.n);
                    int randomM = UnityEngine.Random.Range(0, FieldGeneration.main.m);
                    randomField = FieldGeneration.main.Fields[randomN, randomM];
                }

                _crystaFieldsWithNeighbors.Add(randomField);
                foreach (var field in randomField.GetNeighbors())
                {
                    if (field == null)
                    {
                        continue;
                    }
                    _crystaFieldsWithNeighbors.Add(field);
                    // Adds the second ring without filtering nulls; null entries never match a
                    // drawn field.
                    _crystaFieldsWithNeighbors.AddRange(field.GetNeighbors());
                }

                // The crystal is rotated 270 degrees about x at the field's position.
                var crystalObject = UnityEngine.Object.Instantiate(CrystalGameObject, randomField.gameObject.transform.position, Quaternion.Euler(270, 0, 0));
                var script = crystalObject.GetComponent<BossWorld3Crystal>();
                script.MaxHealth = CrystalHealth;
                script.Health = CrystalHealth;
                Crystals.Add(script);
            }
        }

        public override void OnAnimationEvent(string name)
        {
            switch (name)
            {
                case "teleport":
                    break;
                case "attack":
                    break;
                case "spellcast":
                    // Next(0, 2) returns 0 or 1, giving even odds between the two throws.
                    var random = new System.Random();
                    if(random.Next(0, 2) == 0)
                    {
                        AttackScript.ThrowRockToRandomField();
                    }
                    else
                    {
                        AttackScript.ThrowRockToRandomEnemyUnit();
                    }
                    break;
            }
            // Every event, even an unmatched name, sends the animator back to Idle.
            ParentScript.Animator.SetTrigger("Idle");
        }
    }
}
