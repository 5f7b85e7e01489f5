/*
 * Stores a world's name and levels. SetLevels replaces the list and sums MaxStars over non-null
 * levels, and GetMeta loads saved data by Name.
 */
using System.Collections.Generic;
using Brimerel.LevelScripts;
using UnityEngine;

namespace Brimerel.Singleplayer
{
	public class WorldAsset : ScriptableObject
	{
		public string Name;
		public int MaxStars;

		public List<Level> Levels = new List<Level>();

		public void SetLevels (List<Level> levels)
		{
			Levels = levels;
			int count = 0;
			foreach (var level in levels) {
				if (level != null) {
					count += level.MaxStars;
				}
			}
			MaxStars = count;
		}

		public WorldMetaSave GetMeta ()
		{
			return PlayerPrefSave.GetWorldMeta (Name);
		}
	}
}
