/*
 * Runs one networked castle: it tracks its health, shows health bars, plays a short spawn
 * indicator, and removes itself some time after it dies. Every instance is kept in the static
 * BaseList, which Start, the death check and the win check search by Player. The server calls
 * GiveDamage, which lowers Health and sends RpcGetDamage to clients. Both paths call destroyBase
 * at zero health, and that method sets Dead. Update on the server then counts down DeathDelayTime,
 * empties the castle's field, reports a lost player to the win screen and destroys the object.
 * ChangePlayerAndTeam and GiveField apply their change on the server first and then repeat it on
 * clients through a ClientRpc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Brimerel.UI;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using System;
using Brimerel.AudioScripts;
using Brimerel.Enumerations;
using Brimerel.Utility;
using Brimerel.GooglePlay;
using System.Linq;

namespace Brimerel.BaseScripts
{
	public class Base : NetworkBehaviour {
		/// <summary>
		/// Instances are added in Awake and removed in OnDestroy; on the server, destroyBase also
		/// removes them early, so a dead castle no longer counts for its player.
		/// </summary>
		public static List<Base> BaseList = new List<Base> ();

		/// <summary>
		/// Vertex colour in the castle meshes that ChangePlayerAndTeamProgress swaps for the colour
		/// of the player and team.
		/// </summary>
		public Color32 _ReplacementColor = new Color32 (0, 0, 0, 255);

		[SyncVar]
		public int Player;
		[SyncVar]
		public int Team;

		public GameObject Prefab_Knight;

		public GameObject SpawnPoint;

		public HealthBarNew healthbarPlayer;
		public HealthBarNew healthbarEnemy;

		public int maxSmokeEmission = 25;

		public Field BaseField;

		public WinScreen WinScreenScript;

		public GameObject smokeEffect;
		public GameObject explosionEffect;

		public MeshRenderer indicator;
		/// <summary>
		/// The indicator waits indicatorTimeOffset seconds, then grows and fades over indicatorTime
		/// seconds. At currentTime 1.75, t = (1.75 - 1.25) / 1 = 0.5, so the scale is Lerp(10, 40,
		/// 0.5) = 25 and the fade factor is 0.5^1.5 ≈ 0.35.
		/// </summary>
		private float indicatorTime = 1;

		private float indicatorTimeOffset = 1.25f;

		public GameObject outline;

		private float currentTime;
		private float indicatorScaleStart = 10f;
		private float indicatorScale = 40f;

		[SyncVar]
		public int Health;
		[SyncVar]
		public int MaxHealth;

		private HealthBarNew healthbar;
		/// <summary>
		/// The first player-0 base to run Start sets this on every player-0 base, so only one
		/// shared player health bar is built.
		/// </summary>
		public bool PlayerHealthBarCreated = false;

		public bool Dead = false;
		public float DeathDelayTime = 4f;
		private float DeathTimer = 0f;

		private ArrayList rects = new ArrayList();

		private void Awake()
		{
			Base.BaseList.Add(this);
		}

		private void OnDestroy()
		{
			if (Base.BaseList.Contains(this))
				Base.BaseList.Remove(this);
		}

		private void Start ()
		{		
			// if this is the HomeBase create the Healthbar in the HomeBaseCanvas
			if (Player == 0 && !PlayerHealthBarCreated)
			{
				foreach (Base item in BaseList.Where((b) => b.Player == 0))
				{
					item.PlayerHealthBarCreated = true;

					if (FieldGeneration.main.Level.World == Worlds.World3)
					{
						item.outline.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.black);
					}
				}
				healthbar = Instantiate<HealthBarNew>(healthbarPlayer);
				// The shared player bar follows all castles of player 0 together.
				healthbar.castles = new List<Base> (BaseList.Where ((b) => b.Player == 0));
				// own healthbar gets not destroyed, since this healthbar gets sometimes destroyed because it is child of Castle (Base)
				healthbar.transform.SetParent (CollectionGUI.main.lifebarPlayer.transform, false);
			}

			// Every base, home bases included, also gets its own single-castle bar under the enemy
			// life-bar container.
			healthbar = Instantiate<HealthBarNew>(healthbarEnemy);
			healthbar.castles = new List<Base> (new Base[]{ this });
			healthbar.transform.SetParent (CollectionGUI.main.lifebarEnemy.transform, false);

			indicator.transform.localScale = Vector3.one * indicatorScaleStart;

			// The renderer has a shared material with all other objects. 
			// This would change its material for everyone, but we only want to change the material of
			// this one. Therefore we instantiate its material, so it becomes a unique component.
			indicator.material = Instantiate (indicator.material);
			Color c = Settings.main.GetColor (Player, Team);

			indicator.material.SetColor ("_Color", c);
		}

		// Update is called once per frame
		private void Update ()
		{
			if (Dead)
			{
				// kill this object after some seconds
				if (isServer)
				{
					// Uses unscaled time, so the removal countdown still runs while timeScale is
					// 0.
					DeathTimer += Time.unscaledDeltaTime;
					if (DeathTimer >= DeathDelayTime)
					{
						UnitBlockAndCurrentField.RectDirty = true;

						ChangeBaseFieldToEmpty();

						// destroyBase has already removed this base from BaseList on the server,
						// so a count of zero means this player has no castle left.
						if (Base.BaseList.Count( (Base x) => x.Player == Player ) == 0) {
							this.WinScreenScript.CastleIsDestroyed (Player);
						}
						NetworkServer.Destroy(this.gameObject);
						PlayerController.main.gameObject.SendMessage("OnBaseDestroyed", this);
					} 
				}
			} else
			{
				currentTime += Time.deltaTime;
				// Once the indicator is destroyed, currentTime is set to negative infinity, so
				// adding deltaTime never brings it past the offset again and this branch stops
				// running.
				if (currentTime > indicatorTimeOffset) {
					if (currentTime < indicatorTimeOffset + indicatorTime) {
						Color c = Settings.main.GetColor (Player, Team);
						this.indicator.transform.localScale = Vector3.one * Mathf.Lerp (indicatorScaleStart, indicatorScale, ((currentTime - indicatorTimeOffset) / indicatorTime));
						this.indicator.material.SetColor ("_Color", Color.Lerp (c, c * new Color (1f, 1f, 1f, 0f), Mathf.Pow (((currentTime - indicatorTimeOffset) / indicatorTime), 1.5f)));
					} else {
						DestroyImmediate (this.indicator.gameObject);
						currentTime = float.NegativeInfinity;
					}
				}
			}
		}

		/// <summary>
		/// Server-side entry point: it recolours locally, then asks every client to do the same.
		/// </summary>
		public void ChangePlayerAndTeam(int p, int t)
		{
			ChangePlayerAndTeamProgress(p, t);
			RpcPlayerAndTeamHasChanged(p, t);
		}

		[ClientRpc]
		private void RpcPlayerAndTeamHasChanged(int p, int t)
		{
			ChangePlayerAndTeamProgress(p, t);
		}

		private void ChangePlayerAndTeamProgress(int p, int t)
		{
			Player = p;
			Team = t;

			//Change Mesh and Material for color change in Castle
			Mesh m = (gameObject.transform.FindChild ("Castle")).GetComponent<MeshFilter>().mesh;
			MeshUtility.ReplaceVectorColor (m, _ReplacementColor, Settings.main.GetColor (p, t));

			foreach (MeshFilter mesh in GetComponentsInChildren<MeshFilter>())
			{
				MeshUtility.ReplaceVectorColor(mesh.mesh, _ReplacementColor, Settings.main.GetColor (p, t));
			}
		}

		public void GiveField(int n, int m)
		{
			// Finds the Field by its grid indices, then sends the Field's own n and m so that
			// clients resolve the same cell.
			BaseField = PlayerController.main.GetComponent<FieldGeneration>().GetFields()[n, m].GetComponent<Field>();
			RpcSendBaseField (BaseField.n, BaseField.m);
		}

		[ClientRpc]
		private void RpcSendBaseField(int n, int m)
		{				
			BaseField = PlayerController.main.GetComponent<FieldGeneration>().GetFields()[n, m].GetComponent<Field>();
		}

		//serverside reduce health end kill method
		public void GiveDamage(int damage, int unitPlayer)
		{
			//reduce health
			Health-=damage;

			//start rpc
			RpcGetDamage (Health, unitPlayer);

			//check health condition
			if (Health <= 0)
			{
				// The Dead flag turns repeated calls into no-ops, so the server call here and the
				// RPC call on a host run the death sequence only once.
				destroyBase();
			}
		}

		//client side reduce health and kill method
		[ClientRpc]
		public void RpcGetDamage(int health, int unitPlayer)
		{
			//If Base is attacked by Enemy and player is on the same device "Attack Music"
			if (FieldGeneration.main.player == Player) {
				if (AudioController.main != null)
					AudioController.main.SetEnemyAssault ();
				//Trigger Red Shader
				CollectionGUI.main.onDamage.ApplyDamage();
			} else
			if (unitPlayer == FieldGeneration.main.player && AudioController.main != null)
				AudioController.main.SetPlayerAssault ();

			// The server's value overwrites the local Health before the smoke level is worked out
			// from it.
			Health = health;
			changeSmokeEffect ();
			if (health <= 0)
			{				
				destroyBase();
			}
		}

		private void destroyBase() {
			// Nothing happens once Dead is set, or while the field script is not running, so
			// damage outside a running game kills no castle.
			if (!this.Dead && this.BaseField.fieldscriptObject.running) {
				Instantiate (explosionEffect, this.transform.position, this.transform.rotation);

				//destroy healthbar; the map unit gets directly destroyed to prevent collision with mouse
				DestroyImmediate (healthbar.gameObject);

				//Break Ring
				BaseField.currentFieldObject.GetComponent<Renderer>().sharedMaterial.SetVector("_BasePos"+Player, new Vector3(1000,1000,1000));

				// Switches Update from the indicator animation to the removal countdown.
				Dead = true;

				// When WinScreen.OnlyOneTeam returns true for this player, the camera moves to the
				// base and both UI collections are hidden.
				if (WinScreen.main.OnlyOneTeam (Player)) {
					PlayerController.main.StartAutomaticCameraMovement (BaseField.transform.position, 1f);
					CollectionUI.main.gameObject.SetActive (false);
					CollectionGUI.main.gameObject.SetActive (false);
				}

				if (isServer) {					
					if (Base.BaseList.Contains (this)) {
						Base.BaseList.Remove (this);
					}
					NetworkServer.Destroy (SpawnPoint);
				}
			}
			return;
		}

		private void ChangeBaseFieldToEmpty() {
			BaseField.SetFieldTyp(FieldType.EMPTY);

			BaseField.ClearNoArrowToFieldList();
		}

		private void changeSmokeEffect()
		{
			// Smoke appears at half health or below. Emission is 25 - Health/MaxHealth*50: with
			// MaxHealth 100 and Health 30 this gives 25 - 15 = 10, it reaches 25 at zero health,
			// and it is capped at maxSmokeEmission.
			if (Health <= (MaxHealth / 2f)) {
				smokeEffect.SetActive(true);
				float emission = 25 - (float)Health * 1 / (float)MaxHealth * 100 / 2;
				emission = Mathf.Clamp (emission, emission, maxSmokeEmission);
				// EmissionModule and MinMaxCurve are structs, so the edited curve must be assigned
				// back to rate to take effect.
				ParticleSystem.EmissionModule emissionModule = smokeEffect.GetComponent<ParticleSystem>().emission;
				ParticleSystem.MinMaxCurve curve = emissionModule.rate;
				curve.constantMax = emission;
				curve.constantMin = emission;
				emissionModule.rate = curve;
			}
		}

		public  ArrayList GetRects() {
			// The rectangles are built from the BoxColliders on the first call and cached; later
			// calls return the same list.
			if (rects.Count < 1) {
				rects.AddRange (UnitBlockAndCurrentField.generateRectsOutOfBoxColliders (GetComponents<BoxCollider> ()));
			}
			return rects;
		}
	}
}
