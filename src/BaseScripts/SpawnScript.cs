/*
 * Keeps up to max_enemy knights alive for one player on the server. While UnitList is short,
 * Update adds frame time to accumulator. Each time it reaches WAITTIME, Update spawns a knight
 * near the spawner with a random 0–1 offset on x and z, places it on StayField heading for
 * ForwardField, initialises it and subscribes to its death. RemoveUnitFromList drops dead units
 * and counts them for getDeadUnits. OnDestroy kills every knight still listed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using Brimerel.GooglePlay;
using Brimerel.Enumerations;

namespace Brimerel.BaseScripts
{
	public class SpawnScript : NetworkBehaviour
	{
		public int Player;
		public int Team;

		public GameObject Prefab_Knight;
		public FieldGeneration FeldScript;
		public int Enemy_count = 0;

		public List<Unit> UnitList = new List<Unit>();

		public float WAITTIME = 1.0f;
		/// <summary>
		/// Starts above the default WAITTIME of 1.0, so with the default values the first knight
		/// appears on the first frame that allows spawning.
		/// </summary>
		private float accumulator = 1.5f;

		private int deadUnit_count = 0;

		public Field StayField, ForwardField;
		public Base BaseScript;
		public int max_enemy;
		private Vector3 position;
		private Quaternion rotation;

		// Use this for initialization
		private void Start ()
		{
			rotation = Quaternion.LookRotation (BaseScript.transform.forward);
			position = transform.position;
		}

		// Update is called once per frame
		private void Update ()
		{
			if (isServer) {
				Enemy_count = UnitList.Count;
				if (Enemy_count < max_enemy) {
					accumulator += Time.deltaTime;
					if (accumulator >= WAITTIME) {
						// Spawn rotation and position are cached in Start from the base's forward
						// direction and the spawner's position.
						GameObject knight = Instantiate (this.Prefab_Knight, position + new Vector3(UnityEngine.Random.Range(0,1f),0,UnityEngine.Random.Range(0,1f)), rotation);

						NetworkServer.Spawn (knight);

						knight.transform.SetParent (FeldScript.UnitParent.transform);

						Unit script = knight.GetComponent<Unit> ();

						script.lastArrowField = StayField;
						script.currentField = StayField;                      

						// Prevents the knight from being listed twice on its starting field.
						if (!script.currentField.UnitsOnField.Contains(script))
						{
							script.currentField.UnitsOnField.Add(script);
						}                                            

						script.nextField = ForwardField;
						script.SendUpdateNextField(ForwardField.n, ForwardField.m);

						// Called after the field links are set, so the knight starts with its
						// owner, team and route in place.
						script.InitialKnight (Player, Team);                                

						UnitList.Add (script);

						// Listener to know if unit dies
						script.DieNotification += this.RemoveUnitFromList;

						//Trophy-System
						if (Player == 0)
						{
							// The count passed on includes the knight just added.
							TrophySystem.Main.NotifyUnitSpawn(Enemy_count += 1);
						}

						accumulator = 0;
					}
				}
			}
		}


		public void RemoveUnitFromList (Unit unit, DamageType type) {
			// Only listed units are counted, so a unit reported twice adds one death.
			if (UnitList.Contains (unit)) {
				UnitList.Remove (unit);
				deadUnit_count++;
			}
		}

		void OnDestroy ()
		{
			Enemy_count = 0;

			// create a copy of the list, so we can modify the original one (die() of Units will make a callback to the spawner script
			List<Unit> copy_of_list = new List<Unit>(UnitList); 

			foreach (Unit unit in copy_of_list) {
				// Unity's null check skips units that are already destroyed.
				if (unit) {
					unit.die ();
				} 
			}
		}

		public int getDeadUnits() {
			return deadUnit_count;
		}
	}
}
