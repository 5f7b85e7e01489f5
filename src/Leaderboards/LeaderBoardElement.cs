/*
 * Plain data holders for a loaded leaderboard: one entry per score with a player name, picture and
 * value, plus the Google Play data the board was built from.
 */
using UnityEngine;

namespace Brimerel.Leaderboards
{
	public class LeaderBoardElement
	{
		public string Name;
		public Texture2D Image;
		public object Value;
		
	}

	public class Leaderboard
	{
		public System.Collections.Generic.List<LeaderBoardElement> List = new System.Collections.Generic.List<LeaderBoardElement>();
		public GooglePlayGames.BasicApi.LeaderboardScoreData Origin;

	}
}
