/*
 * Thorn effect spawned on a field by ThornSkill. Inital configures it, roots every unit standing
 * on that field, spawns it on the network and hits each attackable inside its ground rectangle. As
 * an attack target its range is its collider's x/z footprint; each hit reflects element-scaled
 * damage to the attacking unit, and the server destroys it once Health reaches 0. OnDestroy undoes
 * its side effects once: frees the field in the ability's shared list, leaves the attack list,
 * reports the end to the trophy system and removes the Rooted buffs it added.
 */
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.GooglePlay;
using Brimerel.UnitScripts;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Brimerel.Skills
{
    public class ThornScript : Attackable
    {

        /// <summary>
        /// Base reflected damage; Inital replaces it with the ability's Damage.
        /// </summary>
        private int _ReflectDamage = 5;
        private BoxCollider _collider;

        /// <summary>
        /// Element factors copied from the ability in Inital; calculateReflectDamage uses them
        /// against Blue and Red attackers.
        /// </summary>
        private float _GoodFactor = 2f;
        private float _BadFactor;
        private Field _SpawnField;

        /// <summary>
        /// Guards OnDestroy so its cleanup runs once.
        /// </summary>
        private bool _dieUnit;

        /// <summary>
        /// BuffManagers of units rooted at cast time, stored so those same units lose the buff
        /// later even if they have left the field.
        /// </summary>
        private ArrayList EffectedUnitsBuffManager = new ArrayList();

        private AbilityScript _Skill;

        /// <summary>
        /// Called right after instantiation. Each attackable whose x/z position lies inside the
        /// collider rectangle takes an immediate Thorns hit of the given damage.
        /// </summary>
        public void Inital(int damage, float goodfactor, float badfactor, Field spawnField, AbilityScript skill)
        {
            this._ReflectDamage = damage;
            this._GoodFactor = goodfactor;
            this._BadFactor = badfactor;
            this.ElementType = Unit.UnitType.Green;
            this._SpawnField = spawnField;
            _Skill = skill;

            TrophySystem.Main.NotifyAbilityUsed(this.GetHashCode(), skill.GetSkillType());

            applyBuffRooted();

            NetworkServer.Spawn(this.gameObject);

            foreach (Attackable attackable in UnitAttack.AttackList)
            {
                Rect rect = getRect();
                if (rect.Contains(new Vector2(attackable.transform.position.x, attackable.transform.position.z), true))
                {
                    attackable.AbilityHit(SkillType.Thorns, damage);
                }
            }
        }

        private void applyBuffRooted()
        {
            foreach (Unit unit in Unit.UnitList)
            {
                // Matched by current field, so only units on the spawn field at cast time are
                // rooted.
                if (unit.currentField == this._SpawnField)
                {
                    TrophySystem.Main.NotifyAbilityInfluencedUnit(this.GetHashCode(), unit);

                    unit.GetComponent<BuffManager>().AddBuff(BuffManager.BuffTypes.Rooted);
                    this.EffectedUnitsBuffManager.Add(unit.GetComponent<BuffManager>());
                }
            }
        }

        private void removeBuffRooted()
        {
            foreach (BuffManager bm in EffectedUnitsBuffManager)
            {
                // A destroyed unit's BuffManager compares false under Unity's object check, so it
                // is skipped.
                if (bm)
                {
                    bm.RemoveBuff(bm.GetBuff(BuffManager.BuffTypes.Rooted));
                }
            }
        }

        /// <summary>
        /// The player argument is ignored; Rect.Contains includes the minimum edges and excludes
        /// the maximum ones.
        /// </summary>
        public override bool IsInAttackRange(Vector3 attacker, int player = -1)
        {
            Rect rect = getRect();
            return rect.Contains(new Vector2(attacker.x, attacker.z), true);
        }

        /// <summary>
        /// Projects the BoxCollider's world bounds onto the ground, x to rect x and z to rect y;
        /// the collider is looked up once and cached. Example: bounds (−5, 0, −5) to (5, 2, 5) give
        /// a rect from (−5, −5) to (5, 5).
        /// </summary>
        private Rect getRect()
        {
            if (_collider == null)
            {
                _collider = this.GetComponent<BoxCollider>();
            }
            Rect newRect = new Rect(0, 0, 0, 0);
            newRect.min = new Vector2(_collider.bounds.min.x, _collider.bounds.min.z);
            newRect.max = new Vector2(_collider.bounds.max.x, _collider.bounds.max.z);
            return newRect;
        }

        /// <summary>
        /// With a null attacker nothing is reflected, but the damage still lands.
        /// </summary>
        public override void GiveDamage(int damage, Unit unit)
        {

            this.Health -= damage;
            if (unit != null)
            {
                unit.GiveDamage(this.calculateReflectDamage(unit), -1, DamageType.Ability);
            }
            if (this.Health <= 0)
            {
                NetworkServer.Destroy(this.gameObject);
            }
        }


        /// <summary>
        /// Same matchups as NATURE in ElementDamage: Red attackers get _ReflectDamage × _BadFactor,
        /// Blue ones × _GoodFactor, others the base, truncated. Example: 5 against Blue with factor
        /// 2 reflects 10.
        /// </summary>
        private int calculateReflectDamage(Unit unit)
        {
            int reflect;
            reflect = this._ReflectDamage;
            switch (unit.Type)
            {
                case Unit.UnitType.Red:
                    reflect = (int)(reflect * this._BadFactor);
                    break;
                case Unit.UnitType.Blue:
                    reflect = (int)(reflect * this._GoodFactor);
                    break;
                default:
                    break;
            }
            return reflect;
        }

        private void OnDestroy()
        {
            if (!this._dieUnit)
            {
                this._dieUnit = true;
                // A null spawn field means no field was recorded in the shared list, so none is
                // freed.
                if (_SpawnField == null)
                {
                    Debug.LogWarning("Please don't use the normal Prefabs for Story!");
                }
                else
                {
                    this._Skill.RemoveEffectedField(this._SpawnField);
                }
                UnitAttack.AttackList.Remove(this);
                TrophySystem.Main.NotifyUsedAbilityFinished(this.GetHashCode());
                this.removeBuffRooted();
            }
        }
    }
}
