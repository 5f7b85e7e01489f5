/*
 * Bobs a shard along local y as sin(LocalTime·Speed), ranging from −1 to 1 and starting at phase
 * Offset, and spins it at 2·AdditionalTurnSpeed degrees per second.
 */
using UnityEngine;

namespace Brimerel.Skills
{
	public class BlizzardShard : MonoBehaviour
	{
		private float LocalTime;

		public float Speed = 0.5f;
		public float AdditionalTurnSpeed = 60f;

		public float Offset = 2f;

		private float GetHeight ()
		{
			return Mathf.Sin (LocalTime * Speed);
		}

		void Start ()
		{
			LocalTime = Offset;
			transform.localPosition = new Vector3 (0, GetHeight (), 0f);
		}
		
		// Update is called once per frame
		void Update ()
		{
			LocalTime += Time.deltaTime;
			transform.localPosition = new Vector3 (0, GetHeight (), 0f);

			transform.Rotate (0, 2 * AdditionalTurnSpeed * Time.deltaTime, 0);
		}
	}
}
