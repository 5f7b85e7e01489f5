/*
 * Static helpers that report scores, open the Google Play leaderboard screen and load boards for a
 * level through its LeaderboardID. Every action needs a signed-in local user. Loading fetches the
 * top 100 all-time scores, then the profiles of those players. It merges both into a Leaderboard
 * handed to the caller's callback.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Brimerel.LevelScripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Brimerel.Leaderboards
{
	public class Leaderboards
	{
		public List<LeaderBoardElement> List;

		private static bool LeaderboardsIsLoaded = false;

		public static void SendLevelScore(Level level, double value)
		{
			if (Social.localUser.authenticated)
			{
				string ID = GetIDByLevelName(level);
				if (ID != string.Empty)
				{
					// The score is cut to a whole number, so 12.9 is reported as 12; the result of
					// the report is ignored.
					Social.ReportScore((long)value, ID, (success) => { });
				}
				else
					Debug.LogFormat("No Leaderborad exists for the level: {0}", level);
			}
		}

		/// <summary>
		/// Returns empty when nobody is signed in, so an empty ID means either no board for the
		/// level or no signed-in user.
		/// </summary>
		public static string GetIDByLevelName(Level level)
		{
			string id = string.Empty;
			if (Social.localUser.authenticated)
			{
				id = level.LeaderboardID;
			}
			return id;
		}

		public static void OpenLeaderBoardByLevelName(Level level)
		{
			if (Social.localUser.authenticated)
			{
				string ID = GetIDByLevelName(level);
				if (ID != string.Empty)
				{
					PlayGamesPlatform.Instance.ShowLeaderboardUI(ID);
				}
				else
					Debug.LogFormat("No Leaderborad exists for the level: {0}", level);
			}
		}

		public static bool LevelHasLeaderBoard(Level level)
		{
			return GetIDByLevelName(level) != string.Empty;
		}

		public static void GetLeaderboardByLevel(Level level, Action<Leaderboard> callbackAction, bool onlyFriends = false)
		{
			// When the level has no board or nobody is signed in, nothing is loaded and
			// callbackAction is never called.
			if (LevelHasLeaderBoard(level) && Social.localUser.authenticated)
			{
				ParseGoogleLeaderboardToLeaderboard(GetIDByLevelName(level), onlyFriends ? LeaderboardCollection.Social : LeaderboardCollection.Public, callbackAction);
			}
		}

		public static void ParseGoogleLeaderboardToLeaderboard(string leaderboardId, LeaderboardCollection type, Action<Leaderboard> callbackAction)
		{
			Leaderboard Board = new Leaderboard();

			Debug.Log("Start loading Score");
			PlayGamesPlatform.Instance.LoadScores(leaderboardId, LeaderboardStart.TopScores, 100, type, LeaderboardTimeSpan.AllTime, (data) =>
			{
				Debug.Log("Finished loading Score");
				string[] ids = data.Scores.Select(x => x.userID).ToArray();
				Debug.Log(string.Format("Start loading {0} User", ids.Length));
				List<IUserProfile> users = null;
				// The board is built once the profiles are in. The LoadUsers callback may run on
				// this same (main) thread later, so waiting for it here would never end.
				Action sendBack = () =>
				{
					Debug.Log("Generate Score file");
					foreach (var score in data.Scores)
						Board.List.Add(new LeaderBoardElement { Value = score.value, Name = (users.FirstOrDefault(x => x.id == score.userID)?.userName) ?? "**unk_" + score.userID + "**", Image = users.FirstOrDefault(x => x.id == score.userID)?.image });
					Debug.Log("Send Back");
					Board.Origin = data;
					callbackAction(Board);
				};
				// No scores means no IDs, so sendBack runs at once and its loop never reaches the
				// still-null users list.
				if (ids.Length > 0)
				{
					PlayGamesPlatform.Instance.LoadUsers(ids, (profiles) =>
					{
						Debug.Log("Finished loading Score");
						users = profiles.ToList();
						sendBack();
					});
				}
				else
					sendBack();
			});
		}
	}
}
