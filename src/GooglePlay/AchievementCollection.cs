/*
 * Asset holding a list of achievement entries, each tying a Google Play ID and trophy to a
 * trigger, a skill type and a value string.
 */
using Brimerel.Enumerations;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.GooglePlay
{
	public class AchievementCollection : ScriptableObject
	{
		#region Structs
		[System.Serializable]
		public struct Achievement
		{
			public string Name;
			public string GooglePlayID;
			public TrophyAsset Trophy;
			public AchievementTrigger Trigger;
			public SkillType SkillType;
			public bool Single;
            public string Value;
        }
		#endregion

		public List<Achievement> Achievements;
	}
}
