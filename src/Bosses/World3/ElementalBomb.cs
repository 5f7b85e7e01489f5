/*
 * Handles a bomb thrown along an arc to a field, which lies on the ground for 6 seconds and then
 * detonates with effects for its element. ThrowTo sets the target and Bezier control point, and
 * Update flies the bomb until it reaches the target. On landing it joins UnitAttack.AttackList.
 * Detonation deals 40 ability damage to units on the target field and converts units on
 * neighbouring fields to the bomb's element. Hitting it with the matching counter ability, or
 * calling Defuse, removes it without detonating.
 */
using System;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
	[Serializable]
	public class ElementalBomb : Attackable, IThrowable
	{
		public float Speed = 40f;
		public Field TargetField;
		public bool IsFlying;
		public bool IsOnGround;
		public bool IsDefused;
		public float TimeToDetonation;
		public int Radius;
	    public ElementType Type;
        public GameObject FireExplosionGameObject;
	    public GameObject WaterExplosionGameObject;
	    public GameObject NatureExplosionGameObject;
	    public GameObject FireFogGameObject;
	    public GameObject WaterFogGameObject;
	    public GameObject NatureFogGameObject;

        private float _timer;
		private Collider _collider;
		private Rect GetRect()
	    {
	        if (_collider == null)
	        {
	            _collider = GetComponent<BoxCollider>();
	        }
            Rect rect = new Rect(0, 0, 0, 0);
	        rect.min = new Vector2(_collider.bounds.min.x, _collider.bounds.min.z);
	        rect.max = new Vector2(_collider.bounds.max.x, _collider.bounds.max.z);
            return rect;
        }

	    private Vector3 _middleVector;
	    private Vector3 _startVector;

	    /// <summary>
	    /// Always false, and GiveDamage ignores damage, so only AbilityHit can change Health.
	    /// </summary>
	    public override bool IsInAttackRange(Vector3 attacker, int player = -1)
		{
			return false;
		}
	    
		public override void GiveDamage(int damage, Unit unit)
		{
		}

		/// <summary>
		/// Each element has one counter skill: Fire is Blizzard, Nature is Meteor and Water is
		/// Thorns. A hit by that skill sets Health to 0 whatever the damage, and Update turns this
		/// into a defuse.
		/// </summary>
		public override void AbilityHit(Enumerations.SkillType skillType, int damage)
		{
		    switch (Type)
		    {
                case Brimerel.Bosses.World3.ElementType.Fire:
		            if (skillType == Enumerations.SkillType.Blizzard)
		            {
		                Health = 0;
		            }
		            break;
                case Brimerel.Bosses.World3.ElementType.Nature:
		            if (skillType == Enumerations.SkillType.Meteor)
		            {
		                Health = 0;
		            }
		            break;
                case Brimerel.Bosses.World3.ElementType.Water:
		            if (skillType == Enumerations.SkillType.Thorns)
		            {
		                Health = 0;
		            }
		            break;
		    }
		}

		public override void Start()
		{
		}

		private void Update()
		{
		    if (IsFlying)
            {
                _timer += Time.deltaTime;
                // The elapsed time is the curve parameter, so the flight is timed in seconds.
                // Landing is detected only when the position equals the target under Unity's
                // approximate Vector3 equality.
                transform.position = Utility.BezierUtil.Position(_startVector, _middleVector, TargetField.transform.position, _timer);
                if (transform.position == TargetField.gameObject.transform.position)
            	{
            		IsOnGround = true;
                    IsFlying = false;
		            // Joins the attack list only on landing, and the timer restarts so the
		            // 6-second countdown begins then.
		            UnitAttack.AttackList.Add(this);
		            _timer = 0;
            	}
		    }
			else if (IsOnGround)
			{
                _timer += Time.deltaTime;
                // Checked before the countdown, so a defuse wins even in the frame the countdown
                // runs out.
                if (Health <= 0)
				{
					IsDefused = true;
				}
				if (IsDefused)
				{
					Despawn();
				    return;
				}
				if (_timer >= 6)
			    {
			        Detonate();
			    }
			}
		    
		}

		private void Destroy()
		{
			Destroy(gameObject);
		}

		public void ThrowTo(Field f, ElementType t)
		{
			TargetField = f;
			IsFlying = true;
		    Type = t;
            // Also stores the element in the inherited unit-type field by numeric cast.
            ElementType = (Unit.UnitType)t;

            _startVector = transform.position;
            // Control point: midpoint of start and target raised 20 units; from (0,0,0) to
            // (10,0,0) it is (5,20,0).
            _middleVector = 0.5f * (-transform.position + TargetField.transform.position) + transform.position + Vector3.up * 20f;
		}

		public void Detonate()
		{
		    SpawnExplosionForElement();
            // Only the target field takes damage, and its units keep their element; neighbouring
            // fields get the element change without damage.
            foreach (var unit in TargetField.UnitsOnField)
		    {
		        unit.GiveDamage(40, 0, Enumerations.DamageType.Ability);
		    }
            foreach (var field in TargetField.GetNeighbors())
            {
                if (field != null)
                {
                    foreach (var unit in field.UnitsOnField)
                    {
                        if (unit != null)
                        {
                            unit.UpdateUnitType((Enumerations.FieldType)Type);
                        }
                    }
                }
            }
		    Destroy();
		}

	    private void SpawnExplosionForElement()
	    {
            switch (Type)
            {
                case Brimerel.Bosses.World3.ElementType.Fire:
                    var explosion = Instantiate(FireExplosionGameObject, transform.position, Quaternion.identity);
                    // Each explosion gets its Despawn enabled; the fog removes itself through
                    // ElementFog's own timer.
                    explosion.GetComponent<Despawn>().enabled = true;
                    Instantiate(FireFogGameObject, transform.position, Quaternion.identity);
                    break;
                case Brimerel.Bosses.World3.ElementType.Water:
                    explosion = Instantiate(WaterExplosionGameObject, transform.position, Quaternion.identity);
                    explosion.GetComponent<Despawn>().enabled = true;
                    Instantiate(WaterFogGameObject, transform.position, Quaternion.identity);
                    break;
                case Brimerel.Bosses.World3.ElementType.Nature:
                    explosion = Instantiate(NatureExplosionGameObject, transform.position, Quaternion.identity);
                    explosion.GetComponent<Despawn>().enabled = true;
                    Instantiate(NatureFogGameObject, transform.position, Quaternion.identity);
                    break;
            }
        }

		public void Despawn()
		{
			Destroy();
		}

		public void Defuse()
		{
			IsDefused = true;
		}
	}
}
