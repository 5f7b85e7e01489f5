/*
 * Handles a rock thrown along the same arc as the elemental bomb but detonating the frame it
 * lands. It deals 40 melee damage to every unit on the target field and its neighbouring fields,
 * spawns an enlarged explosion effect, and destroys itself.
 */
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.Bosses.World3
{
	public class Rock : MonoBehaviour, IThrowable
	{
		public float Speed = 40f;
		public Field TargetField;
		public bool IsFlying;
		public bool IsOnGround;
		public int Radius;

		private float Timer;
		public GameObject RockExplosionGameObject;
		private Vector3 _middleVector;
		private Vector3 _startVector;

		private void Update()
		{
			if (IsFlying)
			{
				Timer += Time.deltaTime;
				// The elapsed time is the curve parameter; landing needs the position to match the
				// target's.
				transform.position = Utility.BezierUtil.Position(_startVector, _middleVector, TargetField.transform.position, Timer);
				if (transform.position == TargetField.transform.position)
				{
					IsOnGround = true;
					IsFlying = false;
				}
			}
			else if (IsOnGround)
			{
				// Runs one frame after landing, since the landing frame only sets the flags.
				Detonate();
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

			_startVector = transform.position;

            _middleVector = 0.5f * (-transform.position + TargetField.transform.position) + transform.position + Vector3.up * 20f;
		}

		public void Detonate()
		{
		    foreach (var unit in TargetField.UnitsOnField)
		    {
                unit.GiveDamage(40, 0, Enumerations.DamageType.Melee);
		    }
		    foreach (var field in TargetField.GetNeighbors())
		    {
		        if (field == null)
		        {
		            continue;
		        }

                foreach (var unit in field.UnitsOnField)
		        {
                    unit.GiveDamage(40, 0, Enumerations.DamageType.Melee);
                }
            }
		    var smoke = Instantiate(RockExplosionGameObject, transform.position, RockExplosionGameObject.transform.rotation);
		    // The explosion effect is scaled to 1.7 on every axis.
		    smoke.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
		    Destroy();
		}
	    
		public void Despawn()
		{
			Destroy();
		}
	}
}
