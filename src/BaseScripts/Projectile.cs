/*
 * Shows a fading lightning bolt and deals its damage. The server calls updateTarget, which damages
 * the target's Unit and/or Attackable and sends clients the target's netId and an aim point raised
 * TargetYPosition along the target's up axis. Each client finds the target and draws a jagged line
 * to that point. Update fades the line's alpha to zero over FadeTime, and the server destroys the
 * object when the time is up.
 */
using UnityEngine;
using UnityEngine.Networking;
using Brimerel.Enumerations;
using Brimerel.UnitScripts;

namespace Brimerel.BaseScripts
{
	public class Projectile : NetworkBehaviour {

		public GameObject Target;

		public int LightningSegementCount = 10;
		public float LightningMaxRandomValue = 10;
		public float LightningMinRandomValue = -10;

		public int attack = 2;

		public int Player;

		public float FadeTime = 1;
		public float TargetYPosition = 3;

		float _NormalAlpha;
		LineRenderer ownLineRenderer;
		float _Timer = 0;

		// Use this for initialization
		void Awake () {
			ownLineRenderer = GetComponent<LineRenderer>();
			_NormalAlpha = ownLineRenderer.material.color.a;
		}

		// Update is called once per frame
		void Update () {
			_Timer += Time.deltaTime;
			Color col = ownLineRenderer.material.color;
			// Alpha falls linearly from its starting value: with FadeTime 1 and a starting alpha
			// of 0.8, the alpha at 0.25 s is 0.75 × 0.8 = 0.6.
			col.a = (1- _Timer/FadeTime)*_NormalAlpha;
			ownLineRenderer.material.color = col;

			if (isServer) {
				if (_Timer >= FadeTime) {
					NetworkServer.Destroy(this.gameObject);
				}
			}
		}

		public void updateTarget(GameObject target, int Player)
		{
			Target = target;

			// The target needs a NetworkIdentity so that clients can look it up by netId.
			RpcUpdateTarget(target.GetComponent<NetworkIdentity>().netId, target.transform.position + (target.transform.up*TargetYPosition));

			if (Target.GetComponent<Unit> () != null)
				Target.GetComponent<Unit> ().GiveDamage (attack, Player, DamageType.Thunder);

			if (Target.GetComponent<Attackable> () != null)
				Target.GetComponent<Attackable> ().GiveDamage (attack, null);		

		}

		[ClientRpc]
		private void RpcUpdateTarget(NetworkInstanceId viewID, Vector3 targetPosition) {
			Target = ClientScene.FindLocalObject (viewID);

			generateLightning (targetPosition);
		}

		private void generateLightning(Vector3 targetposition)
		{
			ownLineRenderer.SetVertexCount (LightningSegementCount);

			ownLineRenderer.SetPosition (0, transform.position);
			// Only inner points are jittered; the first point stays on the projectile and the last
			// on the target. With 10 segments, points 1–8 sit at 0.1–0.8 of the way, and point 9
			// is the target.
			for (int i = 1; i < LightningSegementCount-1; i++) {
				Vector3 pos = Vector3.Lerp(transform.position, targetposition, i*1.0f/LightningSegementCount);
				// The random value is picked between ×100 bounds and divided by 100; the same
				// offset is added along both up and right, so each point moves diagonally.
				float distancemultiplier = (UnityEngine.Random.Range (LightningMinRandomValue*100, LightningMaxRandomValue*100))/100;
				pos+= (transform.up*distancemultiplier);
				pos+= (transform.right*distancemultiplier);
				ownLineRenderer.SetPosition (i, pos);
			}
			ownLineRenderer.SetPosition (LightningSegementCount-1, targetposition);
		}
	}
}
