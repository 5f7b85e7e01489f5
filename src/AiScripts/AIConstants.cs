/*
 * Enumerations for the AI code, covering difficulty level, message kind, current state and special
 * field colour.
 */
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.AiScripts
{
	public enum AIDifficulty
	{
		Easy,
		Medium,
		Hard
	}
	public enum AIMessageType
	{
		Defend,
		Attack,
		Pathing
	}
	public enum AIState
	{
		BaseAttack,
		Defense,
		IsHelpingOther
	}
	public enum SpecialFieldType
	{
		None,
		Red,
		Green,
		Blue
	}
}
