using System;
using System.Collections.Generic;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using Random = System.Random;
using Brimerel.Enumerations;

namespace Brimerel {
	/// <summary>
	/// General Attackable class which can be used for enemys like bosses, singular targets or groups of units.
	/// </summary>
	public abstract class Attackable : NetworkBehaviour {
		/// <summary>
		/// Additional space of the attackable, which allows building a sphere around the origin position.
		/// </summary>
		public float Collision = 4f;
		/// <summary>
		/// Current health property, which is basically amount of units in classes like EnemyGroup.
		/// </summary>
		public int Health = 100;
		/// <summary>
		/// Additional health for UI to sync the health bar.
		/// </summary>
		public int MaxHealth = 100;
		/// <summary>
		/// Tile-Color based on Unit-Color or unit color because of special events.
		/// </summary>
		public Color Color = Color.gray;
		/// <summary>
		/// Attack-elemente-type for color choice and adjustments, based on Schere-Stein-Papier-Kind-Of-Principe
		/// </summary>
		public Unit.UnitType ElementType;
		/// <summary>
		/// Sets wether units should collide with the Attackable instead of colliding field-by-field.<br />
		/// Summons and abilities will ignore this.
		/// </summary>
		public bool UnitCollision = false;
		/// <summary>
		/// Sets wether the units direction gets stopped, rotated by 90 degrees or resetted
		/// when UnitCollision is true and a collision was detected.
		/// </summary>
		public bool UnitCollisionChangesWalkDirection = false;

		/// <summary>
		/// Retusn wether the attackable can be attacked by an unit or other
		/// with special config.
		/// </summary>
		/// <param name="attacker"></param>
		/// <returns></returns>
		public abstract bool IsInAttackRange(Vector3 attacker, int player = -1);

		/// <summary>
		/// Get damage and receive info about the death or not death.
		/// </summary>
		/// <param name="damage"></param>
		/// <param name="unit">Attacking unit for performing total attack event with bonus affects,s uch as speed.</param>
		public abstract void GiveDamage(int damage, Unit unit);

		/// <summary>
		/// Registering at attack-list
		/// </summary>
		public virtual void Start() {
			// Every started attackable joins the shared attack list, and OnDestroy takes it out
			// again. A subclass overriding Start must call base.Start or it is never registered.
			UnitAttack.AttackList.Add(this);
		}

		/// <summary>
		/// Ability hit giving the damage or other effects, which this enemy wants to have.
		/// </summary>
		/// <param name="skillType"></param>
		/// <param name="damage"></param>
		public virtual void AbilityHit(SkillType skillType, int damage) {  }

		/// <summary>
		/// Is some enemy near?
		/// </summary>
		/// <param name="targetDistance"></param>
		/// <param name="attackPosition"></param>
		/// <param name="player"></param>
		/// <returns></returns>
		public virtual bool IsEnemyInTargetRange(float targetDistance, Vector3 attackPosition, int player = -1) {
			// Collision widens the reach. With targetDistance 5 and Collision 4, positions closer
			// than 9 count. The test is strict, so exactly 9 is out of range.
			return Vector3.Distance(attackPosition, transform.position) < targetDistance + Collision;
		}

		/// <summary>
		/// When this object get destroyed
		/// </summary>
		public void OnDestroy() {
			// Keeps destroyed objects out of the shared list. This runs for every subclass because
			// the method is not virtual.
			UnitAttack.AttackList.Remove(this);
		}

		/// <summary>
		/// Returns a list of collision rects.
		/// </summary>
		/// <returns></returns>
		public virtual List<Rect> GetCollisionRects(int player = -1) {
			// By default there are no rectangles, so an attackable without an override never
			// blocks anything by rectangle. A new list is built on each call.
			return new List<Rect>();
		}

		#region UNetVersionController

		/// <summary>
		/// Checking the unet version
		/// </summary>
		void UNetVersion() {

        }
		/// <summary>
		/// Serial porting
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="forceAll"></param>
		/// <returns></returns>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
			// Returning false tells UNet that nothing was written, so this base class adds no
			// state to the network stream.
			bool flag = false;

			return flag;
		}
		/// <summary>
		/// Deserial porting
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="initialState"></param>
		public override void OnDeserialize(NetworkReader reader, bool initialState) {

		}

		#endregion
	}
}
