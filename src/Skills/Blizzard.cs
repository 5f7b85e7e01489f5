/*
 * Moves a networked blizzard in a straight line across up to _MaxFieldDistance grid fields from a
 * spawn field. It damages, slows and carries along each unit it touches and hits each attackable
 * in range once. Inital must run before the first Update: it fixes the path, drops hole and water
 * fields and scales travel time to the path length. Update then moves, spins and scales the effect
 * and freezes path fields. It destroys the blizzard on the server at a blocking rectangle or at
 * the end of the path, and OnDestroy releases the carried units.
 */
using System;
using System.Collections.Generic;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Brimerel.Skills
{
	public class Blizzard : NetworkBehaviour
	{
		[SerializeField]
		private float radius = 3f;
		[SerializeField]
		private float _RotationSpeed = 1f;
		[SerializeField]
		private float _StartScaleDown = 0.9f;
		[SerializeField]
		private float _FinishScaleUp = 0.3f;
		[SerializeField]
		private int _MaxFieldDistance = 3;
		/// <summary>
		/// Damage multiplier for Green units; stays 0 until Inital sets it.
		/// </summary>
		private float _BadFactor;

		private int _Damage = 10;
		private float _FreezeDuration = 5f;
		private float _GoodFactor = 2f;
		private float _TravelTime = 1f;
		private float _TravelTimer;

		private Field _SpawnField;
		private Field directionField;
		/// <summary>
		/// Filled by Inital; its last entry becomes the end point of travel.
		/// </summary>
		private List<Field> AllEffectedFields;

		/// <summary>
		/// These lists ensure each unit and attackable is hit at most once per blizzard.
		/// </summary>
		private List<Unit> HittedUnits = new List<Unit> ();
		private List<Attackable> HittedAttackables = new List<Attackable> ();

		/// <summary>
		/// Scale of the visual child. It starts small and is then driven by Update's grow and
		/// shrink phases.
		/// </summary>
		private float Size = 0.1f;

		public void Inital (int damage, float goodfactor, float badfactor, Field spawnField, Field directionField, 
		                    float travelTime, float freezeDuration)
		{
			this._Damage = damage;
			this._GoodFactor = goodfactor;
			this._BadFactor = badfactor;
			this._SpawnField = spawnField;
			this._TravelTime = travelTime;
			this._FreezeDuration = freezeDuration;
			AllEffectedFields = new List<Field> ();

			transform.GetChild (0).localScale = new Vector3 (Size, Size, Size);

			int n = spawnField.n;
			int m = spawnField.m;
			// Same row n: walk along m toward the direction field. Otherwise walk along n in the
			// spawn field's column, ignoring directionField's m.
			if (spawnField.n == directionField.n) {
				if (directionField.m > spawnField.m) {
					// Clamp to the grid edge. Example: spawn m 5, grid size 7, distance 3. Then
					// 5+2=7 reaches the edge, so the path ends at m 6 with two fields.
					if (spawnField.m + (_MaxFieldDistance - 1) >= spawnField.fieldscriptObject.m) {
						m = spawnField.fieldscriptObject.m - 1;
					} else {
						m = spawnField.m + (_MaxFieldDistance - 1);
					}
					for (int i = spawnField.m; i <= m; i++) {
						AllEffectedFields.Add (spawnField.fieldscriptObject.Fields [n, i].GetComponent<Field> ());
					}
				} else {
					if (spawnField.m - (_MaxFieldDistance - 1) < 0) {
						m = 0;
					} else {
						m = spawnField.m - (_MaxFieldDistance - 1);
					}
					for (int i = spawnField.m; i >= m; i--) {
						AllEffectedFields.Add (spawnField.fieldscriptObject.Fields [n, i].GetComponent<Field> ());
					}
				}
			} else {
				if (directionField.n > spawnField.n) {
					if (spawnField.n + (_MaxFieldDistance - 1) >= spawnField.fieldscriptObject.n) {
						n = spawnField.fieldscriptObject.n - 1;
					} else {
						n = spawnField.n + (_MaxFieldDistance - 1);
					}
					for (int i = spawnField.n; i <= n; i++) {
						AllEffectedFields.Add (spawnField.fieldscriptObject.Fields [i, m].GetComponent<Field> ());
					}
				} else {
					if (spawnField.n - (_MaxFieldDistance - 1) < 0) {
						n = 0;
					} else {
						n = spawnField.n - (_MaxFieldDistance - 1);
					}
					for (int i = spawnField.n; i >= n; i--) {
						AllEffectedFields.Add (spawnField.fieldscriptObject.Fields [i, m].GetComponent<Field> ());
					}
				}
			}

			// Iterates backwards so removing entries does not skip any. Bases and mountains stay
			// in the list, so Update can stop the blizzard at their rectangles.
			for (int i = AllEffectedFields.Count - 1; i >= 0; i--) {
				if (AllEffectedFields [i].GetFieldType () == FieldType.HOLE || 
				    AllEffectedFields [i].GetFieldType () == FieldType.WATER ) {
					AllEffectedFields.Remove (AllEffectedFields [i]);
				}
			}
			// Shorter paths take proportionally less time. With travel time 1, max distance 3 and
			// 2 fields left, travel time becomes 1×2/3 ≈ 0.67 s.
			this._TravelTime = this._TravelTime * (AllEffectedFields.Count * 1.0f / _MaxFieldDistance);
			this.directionField = AllEffectedFields [AllEffectedFields.Count - 1];
		}

		private void Update ()
		{
			_TravelTimer += Time.deltaTime;

			// Lerp clamps its factor to 1, so the effect rests on the last field once the timer
			// passes the travel time.
			transform.position = Vector3.Lerp (_SpawnField.transform.position, directionField.transform.position, _TravelTimer / _TravelTime);
			transform.Rotate (0, _RotationSpeed * 10 * Time.deltaTime, 0);

			// Scale rises from 0 to 1 over the first 0.3 of travel and falls back to 0 after 0.9.
			// For example, at 0.95 the size is (1−0.95)/(1−0.9)=0.5. In between, the last computed
			// size is kept.
			if (_TravelTimer / _TravelTime > _StartScaleDown) {
				Size = (1 - _TravelTimer / _TravelTime) / (1 - _StartScaleDown);
				transform.GetChild (0).localScale = new Vector3 (Size, Size, Size);
			} else if (_TravelTimer / _TravelTime < _FinishScaleUp) {
				Size = (_TravelTimer / _TravelTime) / _FinishScaleUp;
				transform.GetChild (0).localScale = new Vector3 (Size, Size, Size);
			}

			// Units within radius are damaged, recorded and parented to the blizzard, so they
			// travel with it.
			foreach (Unit unit in Unit.UnitList) {
				if (!HittedUnits.Contains (unit) && Vector3.Distance (unit.transform.position, gameObject.transform.position) <= radius) {
					ApplyDamage (unit);
					HittedUnits.Add (unit);
					AttachUnit (unit);
				}
			}

			foreach (Attackable attackable in UnitAttack.AttackList) {
				if (!HittedAttackables.Contains (attackable) && Vector3.Distance (attackable.transform.position, gameObject.transform.position) <= radius) {
					attackable.AbilityHit (SkillType.Blizzard, _Damage);
					HittedAttackables.Add (attackable);
				}
			}

			// Every listed field is checked each frame regardless of the blizzard's position, so
			// each freezable field on the path is frozen on the first Update.
			foreach (Field field in AllEffectedFields) {
				if (field.GetFieldType () == FieldType.HOLE ||
				    field.GetFieldType () == FieldType.MOUNTAIN ||
				    field.GetFieldType () == FieldType.BASE) {
					if (!field.Bridge) {
						// Cheap distance check first; the exact per-rectangle test only runs
						// within radius + 5.
						// Only fields with blocking rectangles have an entry.
						if (UnitBlockAndCurrentField.FieldRectLink.ContainsKey (field) && Vector3.Distance (field.transform.position, gameObject.transform.position) <= radius + 5f) {
							foreach (Rect rect in UnitBlockAndCurrentField.FieldRectLink[field]) {
								// Distance is measured in the x–z plane against each blocking
								// rectangle of the field.
								if (UnitCollision.DistancePointToRectangle (new Vector2 (transform.position.x, transform.position.z), rect) <= radius) {
									GooglePlay.TrophySystem.Main.NotifyUsedAbilityFinished (gameObject.GetHashCode());
									NetworkServer.Destroy (gameObject);
								}
							}
						}
					}
				}
				if (field.IsFreezeAbleField ()&& !field.IsFrozen) {
					field.UpdateFreezeField (true, _FreezeDuration, this.isServer);
				}
			}

			// Reaching the end of travel finishes the ability the same way as hitting a blocking
			// rectangle.
			if (_TravelTimer >= _TravelTime) {
				GooglePlay.TrophySystem.Main.NotifyUsedAbilityFinished (gameObject.GetHashCode());
				NetworkServer.Destroy (gameObject);
			}
		}

		/// <summary>
		/// Red units take damage × _GoodFactor, Green units damage × _BadFactor, and others the
		/// base damage; the product is truncated, so 10×0.25 gives 2. This runs before AttachUnit,
		/// while the BuffManager is still enabled.
		/// </summary>
		private void ApplyDamage (Unit unit)
		{
			int chosenDamage = _Damage;
			switch (unit.Type) {
			case Unit.UnitType.Red:
				chosenDamage = (int)(chosenDamage * _GoodFactor);
				break;
			case Unit.UnitType.Green:
				chosenDamage = (int)(chosenDamage * _BadFactor);
				break;
			default:
				break;
			}

			unit.GetComponent<BuffManager> ().AddBuff (BuffManager.BuffTypes.Slowed);
			GooglePlay.TrophySystem.Main.NotifyAbilityInfluencedUnit (gameObject.GetHashCode(), unit);
			unit.GiveDamage (chosenDamage, -1, DamageType.Ability);
		}

		/// <summary>
		/// Releases every carried unit that still exists; Unity's null check skips destroyed ones.
		/// </summary>
		private void OnDestroy ()
		{
			foreach (Unit unit in HittedUnits) {
				if (unit != null) {
					DeattachUnit (unit);
				}
			}
		}

		/// <summary>
		/// Turns off the unit's own movement, collision, attack, buffs and animation, so it moves
		/// only with the blizzard.
		/// </summary>
		private void AttachUnit (Unit u)
		{
			u.GetComponent<Animator> ().enabled = false;
			u.GetComponent<UnitCollision> ().enabled = false;
			u.GetComponent<UnitBlockAndCurrentField> ().enabled = false;
			u.GetComponent<UnitAttack> ().enabled = false;
			u.GetComponent<BuffManager> ().enabled = false;
			u.enabled = false;
			u.transform.SetParent (gameObject.transform);
		}

		private void DeattachUnit (Unit u)
		{
			u.GetComponent<UnitCollision> ().enabled = true;
			u.GetComponent<UnitBlockAndCurrentField> ().enabled = true;
			u.GetComponent<UnitAttack> ().enabled = true;
			u.GetComponent<BuffManager> ().enabled = true;
			u.enabled = true;
			u.GetComponent<Animator> ().enabled = true;
			// Needs a GameObject named Units in the scene to act as the parent.
			u.transform.SetParent (GameObject.Find ("Units").transform);
		}

		//Unet-Zeug

		private void UNetVersion ()
		{

		}

		#region implemented members of NetworkBehaviour

		/// <summary>
		/// Writes nothing and returns false, so this component adds no serialized state to network
		/// updates.
		/// </summary>
		public override bool OnSerialize (NetworkWriter writer, bool forceAll)
		{
			bool result = false;
			return result;		
		}

		public override void OnDeserialize (NetworkReader reader, bool initialState)
		{
		}

		#endregion
	}
}
