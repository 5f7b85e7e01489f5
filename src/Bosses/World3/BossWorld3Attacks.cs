/*
 * Holds the prefabs and aiming data for everything the World 3 boss throws or swings, and carries
 * out those attacks when called. Each throw picks a target field, spawns its prefab at
 * BombHoldingPoint and hands the field to the spawned object's ThrowTo. Random fields come from
 * redrawing grid cells of FieldGeneration until one qualifies. The rock-on-unit throw instead aims
 * at a random unit of another team. BossWorld3 overwrites BombHoldingPoint when the boss moves.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.AiScripts;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
    public class BossWorld3Attacks
    {
        public GameObject BombGameObject;
        public GameObject FireBombGameObject;
        public GameObject WaterBombGameObject;
        public GameObject NatureBombGameObject;
        public GameObject RockGameObject;
        /// <summary>
        /// A copy of a position, not a link to the arm; it changes only when assigned.
        /// </summary>
        public Vector3 BombHoldingPoint;
        public Field PlayerBaseField;
        public ElementType TypeOfBomb = ElementType.Fire;
        public Field BossField;
        /// <summary>
        /// The neighbours of the player base, computed once here; random throws never land on
        /// these.
        /// </summary>
        public List<Field> FieldsAroundPlayerBase;

        private BossWorld3 ParentScript;

        public BossWorld3Attacks(GameObject bombGameObject, GameObject fireBombGameObject, GameObject waterBombGameObject, GameObject natureBombGameObject, GameObject rockGameObject, Vector3 holdingPoint, Field playerBaseField, Field bossField, BossWorld3 parentScript)
        {
            BombGameObject = bombGameObject;
            FireBombGameObject = fireBombGameObject;
            WaterBombGameObject = waterBombGameObject;
            NatureBombGameObject = natureBombGameObject;
            RockGameObject = rockGameObject;
            BombHoldingPoint = holdingPoint;
            PlayerBaseField = playerBaseField;
            FieldsAroundPlayerBase = PlayerBaseField.GetNeighbors().ToList();
            BossField = bossField;
            ParentScript = parentScript;
        }

        public void ThrowBombsToRandomFields()
        {
            // Unity's int Range excludes the max, so this gives 2 or 3. The loop runs i from 0 up
            // to that value inclusive, so 3 or 4 bombs are thrown.
            int numberOfBombs = Random.Range(2, 4);
            for (int i = 0; i <= numberOfBombs; i++)
            {
                Field fieldToThrowBombTo = null;

                // Redraws random grid cells until one is not null, not a base, not mountain or
                // hole, not next to the player base, not water and not the boss's own field. At
                // least one such field must exist, or this loop does not end.
                while (fieldToThrowBombTo == null || fieldToThrowBombTo.IsFieldBase() || fieldToThrowBombTo.IsFieldMountainOrHole() || FieldsAroundPlayerBase.Contains(fieldToThrowBombTo) || fieldToThrowBombTo.GetFieldType() == FieldType.WATER || fieldToThrowBombTo.Equals(BossField))
                {
                    int xCoordinate = Random.Range(0, FieldGeneration.main.n);
                    int zCoordinate = Random.Range(0, FieldGeneration.main.m);
                    fieldToThrowBombTo = FieldGeneration.main.Fields[xCoordinate, zCoordinate];
                }

                var instantiatedBomb = Object.Instantiate(BombGameObject, BombHoldingPoint, Quaternion.identity);
                var bombScript = instantiatedBomb.GetComponent<Bomb>();
                bombScript.ThrowTo(fieldToThrowBombTo, ElementType.None);
            }
        }

        public void ThrowElementalBombToRandomField()
        {
            Field fieldToThrowBombTo = null;

            while (fieldToThrowBombTo == null || fieldToThrowBombTo.IsFieldBase() || fieldToThrowBombTo.IsFieldMountainOrHole() || FieldsAroundPlayerBase.Contains(fieldToThrowBombTo) || fieldToThrowBombTo.GetFieldType() == FieldType.WATER || fieldToThrowBombTo.Equals(BossField))
            {
                int xCoordinate = Random.Range(0, FieldGeneration.main.n);
                int zCoordinate = Random.Range(0, FieldGeneration.main.m);
                fieldToThrowBombTo = FieldGeneration.main.Fields[xCoordinate, zCoordinate];
            }

            // Any value from 1 to 9999, taken mod 3 plus 1, lies in 1..3: for example 9998 gives 2
            // + 1 = 3. The choice stays in TypeOfBomb and decides the prefab below.
            TypeOfBomb = (ElementType)(Random.Range(1, 10000) % 3 + 1);
            var instantiatedBomb = InstantiateElementBomb();
            var bombScript = instantiatedBomb.GetComponent<ElementalBomb>();
            bombScript.ThrowTo(fieldToThrowBombTo, TypeOfBomb);
        }

        /// <summary>
        /// Picks the prefab that matches TypeOfBomb; any other value falls back to the plain bomb
        /// prefab.
        /// </summary>
        GameObject InstantiateElementBomb()
        {
            switch (TypeOfBomb)
            {
                case ElementType.Fire:
                    return Object.Instantiate(FireBombGameObject, BombHoldingPoint, Quaternion.identity);
                case ElementType.Water:
                    return Object.Instantiate(WaterBombGameObject, BombHoldingPoint, Quaternion.identity);
                case ElementType.Nature:
                    return Object.Instantiate(NatureBombGameObject, BombHoldingPoint, Quaternion.identity);
                default:
                    return Object.Instantiate(BombGameObject, BombHoldingPoint, Quaternion.identity);
            }
        }

        public void ThrowRockToRandomField()
        {
            Field fieldToThrowBombTo = null;

            while (fieldToThrowBombTo == null || fieldToThrowBombTo.IsFieldBase() || fieldToThrowBombTo.IsFieldMountainOrHole() || FieldsAroundPlayerBase.Contains(fieldToThrowBombTo) || fieldToThrowBombTo.GetFieldType() == FieldType.WATER || fieldToThrowBombTo.Equals(BossField))
            {
                int xCoordinate = Random.Range(0, FieldGeneration.main.n);
                int zCoordinate = Random.Range(0, FieldGeneration.main.m);
                fieldToThrowBombTo = FieldGeneration.main.Fields[xCoordinate, zCoordinate];
            }

            var instantiatedBomb = Object.Instantiate(RockGameObject, BombHoldingPoint, Quaternion.identity);
            var bombScript = instantiatedBomb.GetComponent<Rock>();
            bombScript.ThrowTo(fieldToThrowBombTo, ElementType.None);
        }

        public void ThrowRockToRandomEnemyUnit()
        {
            System.Random rand = new System.Random();
            // With no unit of another team on the map there is no one to aim at, and the draw
            // below would never end (or, with no units at all, throw).
            if (!Unit.UnitList.Exists(u => u.Team != ParentScript.Team))
            {
                return;
            }
            // Draws from all units and redraws until the unit belongs to a team other than the
            // boss's; the check above guarantees one exists.
            Unit unit = Unit.UnitList[rand.Next(Unit.UnitList.Count)];
            while (unit.Team == ParentScript.Team)
            {
                unit = Unit.UnitList[rand.Next(Unit.UnitList.Count)];
            }
            // The rock is aimed at the unit's nextField.
            Field fieldToThrowBombTo = unit.nextField;
           
            var instantiatedBomb = Object.Instantiate(RockGameObject, BombHoldingPoint, Quaternion.identity);
            var bombScript = instantiatedBomb.GetComponent<Rock>();
            bombScript.ThrowTo(fieldToThrowBombTo, ElementType.None);
        }

        /// <summary>
        /// Deals 20 melee damage to every unit on each neighbouring field. Null neighbours are
        /// skipped, and units on currentField itself are not hit.
        /// </summary>
        public void CastMeleeAttack(Field currentField, ElementType element)
        {
            var neighbors = currentField.GetNeighbors();
            foreach (var neighbor in neighbors)
            {
                if (neighbor == null) continue;
                foreach (Unit unit in neighbor.UnitsOnField)
                {
                    unit.GiveDamage(20, 0, DamageType.Melee);
                }
            }
        }
    }
}
