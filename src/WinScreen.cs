/*
 * Ends a match and runs the result screens. The server broadcasts each destroyed castle's player
 * number with CastleIsDestroyed. The handler registered in Start passes that number to GiveLoser,
 * which records the loser and, when the local player lost or only one team remains, stops the
 * field and sets nextScreen. Update then counts down transitionTimer in unscaled time and opens
 * the defeat screen, or the victory screen with stars from LevelSaveModel, exactly once. The level
 * buttons play a video ad first and load the next scene from its callback, guarded by
 * alreadyLoading, while a WinGame listener can hold the victory back with BlockWin and release it
 * with UnBlockWin.
 */
using Fabric.Answers;
using Brimerel.AudioScripts;
using Brimerel.BaseScripts;
using Brimerel.Database;
using Brimerel.GenerationScripts;
using Brimerel.Leaderboards;
using Brimerel.Singleplayer;
using Brimerel.Skills;
using Brimerel.UI;
using Brimerel.Utility;
using Brimerel.UnitScripts;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using NetworkSystem = UnityEngine.Networking.NetworkSystem;
using UnityEngine.UI;

namespace Brimerel
{
	public class WinScreen : NetworkBehaviour
	{
		/// <summary>
		/// Singleton set in Start, through which other scripts reach the win screen.
		/// </summary>
		public static WinScreen                     main;

		public GameObject                           LevelRatingObject;
		public GameObject                           defeatScreen;
		public GameObject[]                         disableObjects;
		public float                                scoreTextTime           = 0.5f;
		/// <summary>
		/// Reset when a result screen opens: to twice scoreTextTime on victory and to scoreTextTime
		/// on defeat.
		/// </summary>
		public float                                scoreTextTimer          = 0.5f;
		/// <summary>
		/// Seconds left before the result screen opens, counted down by Update in unscaled time;
		/// GiveLoser halves it on defeat, so the default 3 becomes 1.5.
		/// </summary>
		public float                                transitionTimer         = 3;

		public GameObject                           victoryScreen;
		public CustomBlur                           pause;
		public UnityEngine.UI.Text                  levelTime;
		public GameObject                           star1;
		public GameObject                           star1shine;
		public GameObject                           star2;
		public GameObject                           star2shine;
		public GameObject                           star3;
		public GameObject                           star3shine;

		public Image                                WinImage;
		public Sprite                               WinSprite;
		public Sprite                               LoseSprite;

		public FieldGeneration                      FeldScript;

		public GameObject                           Screen;

		public GameObject                           csvButton;

		public GameObject                           WinEffect;
		public GameObject                           LoseEffect;

		public GameObject                           skipButton;

		public AudioSource                          audioStar1;
		public AudioSource                          audioStar2;
		public AudioSource                          audioStar3;

		/// <summary>
		/// Save data that Update reads for the stars and level time; GiveLoser rebuilds it on each
		/// handled loss.
		/// </summary>
		private LevelSave                           LevelSaveModel;
		/// <summary>
		/// Set by BlockWin so GiveLoser does not start the victory flow right after WinGame fires.
		/// </summary>
		private bool                                WinIsBlocked            = false;

		/// <summary>
		/// Invoked by GiveLoser on a win before the victory flow starts, so listeners can call
		/// BlockWin in time.
		/// </summary>
		public UnityEvent                           WinGame;

		/// <summary>
		/// Message type shared by the server's SendToAll and the handler registered in Start, so
		/// both sides must use the same value.
		/// </summary>
		private const short                         WinMessageId            = 49;

		public NextScreen                           nextScreen              = NextScreen.Game;
		/// <summary>
		/// Set true together with nextScreen, both on defeat and in ResumeWin.
		/// </summary>
		public bool								    gameOver;
		/// <summary>
		/// Stays 0 until a result screen is shown, then becomes 1, so the Update block that opens
		/// it runs only once.
		/// </summary>
		public int                                  currentText = 0;
		/// <summary>
		/// Set by the first ad callback that starts a scene load, so any later callback does
		/// nothing.
		/// </summary>
		private bool                                alreadyLoading = false;

		/// <summary>
		/// Indices of players who lost. A player reported twice is added twice, which is harmless
		/// because the list is only read with Contains.
		/// </summary>
		private ArrayList Losers = new ArrayList();

		public enum NextScreen
		{
			Game,
			Victory,
			Defeat,
			TransitionComplete
		};

		private void Start()
		{
			main = this;
			// Every CastleIsDestroyed broadcast arrives through this handler on the first client
			// in NetworkClient.allClients.
			NetworkClient.allClients[0].RegisterHandler(WinMessageId, OnWinMessage);
		}


		#region Network Stuff

		[Server]
		public void CastleIsDestroyed(int Player)
		{
			// The [Server] attribute alone does not stop a client call, so the body logs a warning
			// and returns when no server is running.
			if (!NetworkServer.active)
			{
				Debug.LogWarning("[Server] function 'System.Void Brimerel.WinScreen::CastleIsDestroyed(System.Int32)' called on client");
				return;
			}
			NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage(Player);
			// Goes to every connected client, and each one works out its own outcome in GiveLoser.
			NetworkServer.SendToAll(WinMessageId, msg);
		}
		#endregion

		#region Integration Channels

		/// <summary>
		/// Shared by the defeat and victory paths: stops the field, releases the pause audio
		/// snapshot, clears the skill element sound and shows the banner ad.
		/// </summary>
		private void gameEnds()
        {
			FeldScript.running = false;
			Audio.PauseSnapshot = false;
			SkillActivation.main.SetAudio(AbilityScript.SkillElementType.NONE);
			AdvertisementManager.Main.ShowBanner();
		}

		#endregion

		#region Messaging

		void OnWinMessage(NetworkMessage netMsg)
		{
			NetworkSystem.IntegerMessage msg = netMsg.ReadMessage<NetworkSystem.IntegerMessage>();
			GiveLoser(msg.value);
		}



		#endregion

		#region Graphics and Callbacks

		void Update()
		{
			if (nextScreen == NextScreen.Victory)
			{
				// Unscaled time keeps the countdown at real-time pace whatever Time.timeScale was.
				transitionTimer -= Time.unscaledDeltaTime;
				scoreTextTimer -= Time.unscaledDeltaTime;

				if (currentText == 0) {
					foreach (var element in disableObjects)
					{
						element.SetActive(false);
					}
					// Game speed is reset every frame while waiting, in case it had been slowed or
					// paused.
					Time.timeScale = 1;
					// Opens when the timer runs out, or on a click once fewer than 2 seconds
					// remain; with the default of 3, a click works after 1 second.
					if (transitionTimer <= 0 || (transitionTimer < 2 && Input.GetMouseButtonDown(0)))
					{
						victoryScreen.SetActive(true);
						if (AudioController.main != null)
						{
							AudioController.main.victory = true;
						}
						if (BossAudioController.main != null)
						{
							BossAudioController.main.victory = true;
						}

						if (UI.VictoryScreen.main == null) {
							UI.VictoryScreen.main = victoryScreen.GetComponent<UI.VictoryScreen>();
						}

						LevelSaveModel = LevelSaveModel ?? new LevelSave(FeldScript.Level);
						UI.VictoryScreen.main.levelSeconds = (float)LevelSaveModel.TotalTimeSeconds;

						pause.SetBlur(true);

						// Each star shows its mesh, its shine and its sound only if the save
						// earned it.
						star1.GetComponent<MeshRenderer>().enabled = LevelSaveModel.VictoryStar;
						star2.GetComponent<MeshRenderer>().enabled = LevelSaveModel.InvincibleStar;
						star3.GetComponent<MeshRenderer>().enabled = LevelSaveModel.HiddenStar;

						star1shine.GetComponent<MeshRenderer>().enabled = LevelSaveModel.VictoryStar;
						star2shine.GetComponent<MeshRenderer>().enabled = LevelSaveModel.InvincibleStar;
						star3shine.GetComponent<MeshRenderer>().enabled = LevelSaveModel.HiddenStar;

						audioStar1.gameObject.SetActive(LevelSaveModel.VictoryStar);
						audioStar2.gameObject.SetActive(LevelSaveModel.InvincibleStar);
						audioStar3.gameObject.SetActive(LevelSaveModel.HiddenStar);

						scoreTextTimer = scoreTextTime * 2;
						currentText++;
					}	
				}
			}

			if (nextScreen == NextScreen.Defeat)
			{
				transitionTimer -= Time.unscaledDeltaTime;

				// With the halved timer of 1.5, the defeat music flag is set half a second after
				// the loss; the boss controller gets its flag every frame regardless of the timer.
				if (transitionTimer < 1 && AudioController.main != null)
                {
					AudioController.main.defeat = true;
				}
				if (BossAudioController.main != null)
				{
					BossAudioController.main.defeat = true;
				}

				if (currentText == 0) {
					foreach (var element in disableObjects)
					{
						element.SetActive(false);
					}
					Time.timeScale = 1;
					if (transitionTimer <= 0)
					{
						defeatScreen.SetActive(true);

						pause.SetBlur(true);
						scoreTextTimer = scoreTextTime;
						currentText++;
					}
				}
			}
		}

		#endregion

		#region Level Callbacks

		public void LevelNext()
		{
			AdvertisementManager.Main.HideBanner();
			AdvertisementManager.Main.OpenVideoAd(LevelNextAdCallback, false);
		}

		/// <summary>
		/// Runs after the ad closes, and passes videoPlayed on to LevelManager.
		/// </summary>
		void LevelNextAdCallback(bool videoPlayed)
		{
			Debug.Log("Next Level Callback");
			if (!alreadyLoading)
			{
				LevelManager.main.NextLevel(videoPlayed);
				alreadyLoading = true;
			}
		}

		public void LevelRestart()
		{
			AdvertisementManager.Main.HideBanner();
			AdvertisementManager.Main.OpenVideoAd(LevelRestartAdCallback, false);
		}

		/// <summary>
		/// The skip button is only activated by GiveLoser after more than three failed tries of an
		/// unbeaten level.
		/// </summary>
		public void SkipLevel()
        {
			AdvertisementManager.Main.HideBanner();
			AdvertisementManager.Main.OpenVideoAd(LevelSkipAdCallback, true);
		}

		/// <summary>
		/// Logs the level end as not won with 0 seconds and a Restart attribute, then reloads the
		/// level.
		/// </summary>
		public void LevelRestartAdCallback(bool videoPlayed)
		{
			if (!alreadyLoading)
			{
				Dictionary<string, object> Attributes = new Dictionary<string, object>();
				Attributes.Add("Restart", 1);
				Answers.LogLevelEnd(FieldGeneration.main.Level.Name, 0, false, Attributes);
				LevelManager.main.RestartLevel(videoPlayed);
				alreadyLoading = true;
			}
		}

		/// <summary>
		/// Logs a not-won level end with a Skip attribute, then moves on to the next level as if it
		/// had been finished.
		/// </summary>
		public void LevelSkipAdCallback(bool videoPlayed)
		{
			if (!alreadyLoading)
			{
				Dictionary<string, object> Attributes = new Dictionary<string, object>();
				Attributes.Add("Skip", 1);
				Answers.LogLevelEnd(FieldGeneration.main.Level.Name, 0, false, Attributes);

				LevelManager.main.NextLevel(videoPlayed);
				alreadyLoading = true;
			}
		}

		public void LevelMenu()
		{
			AdvertisementManager.Main.HideBanner();
			AdvertisementManager.Main.OpenVideoAd(LevelMenuAdCallback, false);
		}

		public void LevelMenuAdCallback(bool videoPlayed)
		{
			if (!alreadyLoading)
			{
				LevelManager.main.BackToSinglePlayerMap(videoPlayed);
				alreadyLoading = true;
			}
		}

		#endregion

		#region Win

		private void GiveLoser(int p)
		{
			// Losses that arrive after the field has stopped running are ignored, so an ended
			// match is not ended twice.
			if (FeldScript.running)
			{
                // Recorded before the team check, so OnlyOneTeam counts this player as out.
                Losers.Add(p);

				SP_FieldGeneration SPScript = PlayerController.main.GetComponent<SP_FieldGeneration>();

				// Single-player games and clients act on every loss; a multiplayer server acts
				// only once a single team is left.
				if (SPScript != null || !(isServer) || OnlyOneTeam())
				{

					// The local player lost, which means defeat even if other players are still in
					// the match.
					if (p == FeldScript.player)
					{
						gameEnds();
						nextScreen = NextScreen.Defeat;
						gameOver = true;

                        if (CanvasCollection.main.pauseMenu.gameObject.activeSelf)
                        {
                            CanvasCollection.main.pauseMenu.ClosePauseMenu();
                        }

						transitionTimer = transitionTimer * 0.5f;

						if (SPScript)
						{
							LevelMetaSave meta = PlayerPrefSave.GetLevelMeta(SPScript.Level.Name);
							meta.Tries += 1;
							// Skip becomes available from the fourth failed try of an unbeaten
							// level, and the layout is rebuilt so the new button is placed at
							// once.
							if(meta.Tries > 3 && !meta.levelBeaten)
	                        {
								skipButton.SetActive(true);
								Canvas.ForceUpdateCanvases();
								UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(skipButton.transform.parent.GetComponent<RectTransform>());
							}
						}
					}

					// Cleared on every call, so on multiplayer ends it stays null. Update's
					// Victory branch then shows a fresh save of the level, without stars or time.
					LevelSaveModel = null;
					if (SPScript)
					{
                        // The last argument is the win flag, true only when one team remains and
                        // the loser was someone else.
                        LevelSaveModel = new LevelSave(Statistics.main, FeldScript.player, SPScript.Level.Name, (OnlyOneTeam() && p != FeldScript.player));
                    }

					// Victory for the local player: one team is left and it was not the loser.
					// Spawners are disabled and every unit is rooted and told it won.
					if (OnlyOneTeam() && p != FeldScript.player)
					{
						Time.timeScale = 1;
						GameObject[] spawnerobjects = GameObject.FindGameObjectsWithTag("SpawnPoint");
						foreach (GameObject spawnpoint in spawnerobjects)
						{
							// Skips entries that compare as destroyed before reaching their
							// SpawnScript.
							if (spawnpoint)
							{
								spawnpoint.GetComponent<SpawnScript>().enabled = false;
							}
						}
						foreach (Unit unit in Unit.UnitList)
						{
							unit.isRooted = true;
							unit.victory();
						}

						gameEnds();

                        if (SPScript)
                        {
							// Saves the result, marks the level beaten, sends a log if the UI
							// object has a MySql component, reports the level end and posts the
							// time in milliseconds, so 42.5 s becomes 42500.
							PlayerPrefSave.AddFinishedLevels(SPScript.Level.Name, LevelSaveModel, false);
							PlayerPrefSave.GetLevelMeta(SPScript.Level.Name).levelBeaten = true;
							MySql mySql = GameObject.Find("UI").GetComponent<MySql>();
							if (mySql)
							{
								Statistics.main.SendSinglePlayerLog(LevelSaveModel, !(p == FeldScript.player), mySql);
							}

							Dictionary<string, object> Attributes = new Dictionary<string, object>();
							Answers.LogLevelEnd(LevelSaveModel.Name, Statistics.main.GetSeconds(), !(p == FeldScript.player), null);

							Leaderboards.Leaderboards.SendLevelScore(SPScript.Level, LevelSaveModel.TotalTimeSeconds * 1000);
						}

						WinGame.Invoke();
						// If a WinGame listener called BlockWin, the victory screen waits until
						// UnBlockWin.
						if (!WinIsBlocked)
						{
							ResumeWin();
						}
					}
				}
			}
		}

		public void BlockWin()
		{
			WinIsBlocked = true;
		}

		/// <summary>
		/// Clears the block and always calls ResumeWin, so it switches to the victory flow whenever
		/// it is called.
		/// </summary>
		public void UnBlockWin()
		{
			WinIsBlocked = false;
			ResumeWin();
		}

		/// <summary>
		/// Closes an open pause menu so it cannot cover the result, then lets Update take the
		/// Victory branch.
		/// </summary>
		private void ResumeWin()
		{
			if (CanvasCollection.main.pauseMenu.gameObject.activeSelf)
            {
				CanvasCollection.main.pauseMenu.ClosePauseMenu();
            }

			nextScreen = NextScreen.Victory;
			gameOver = true;
		}

		#endregion

		public void OpenLeaderboard()
        {
			Leaderboards.Leaderboards.OpenLeaderBoardByLevelName(FieldGeneration.main.Level);
        }

		#region Team - Detection

		/// <summary>
		/// Counts the teams that still have a player not in Losers and returns true when exactly
		/// one does. Team ids index a count array sized by the number of distinct ids, so they must
		/// run from 0 upward without gaps. Example: teams {0,1,0,1}, four players, Losers {1,3}:
		/// counts [2,0], one team left, true. If every team is out, the result is false.
		/// </summary>
		public bool OnlyOneTeam()
		{
			ArrayList distinctTeams = new ArrayList();

			foreach (int teamid in FeldScript.teams)
			{
				if (!distinctTeams.Contains(teamid))
				{
					distinctTeams.Add(teamid);
				}
			}
			int[] teams = new int[distinctTeams.Count];

			for (int i = 0; i < FeldScript.player_count; i++)
			{
				if (!Losers.Contains(i))
				{
					teams[FeldScript.teams[i]]++;
				}
			}


			int teamsLeft = teams.Length;
			foreach (var v in teams)
			{
				if (v == 0)
				{
					teamsLeft -= 1;
				}
			}
			if (teamsLeft == 1)
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Works like OnlyOneTeam(), but also counts newLoser as out unless that player owns more
		/// than one base, so a player losing one of two bases still counts. Example: newLoser 2
		/// with a single base drops out of the count. Losers is not changed.
		/// </summary>
		public bool OnlyOneTeam(int newLoser)
		{
			ArrayList distinctTeams = new ArrayList();

			foreach (int teamid in FeldScript.teams)
			{
				if (!distinctTeams.Contains(teamid))
				{
					distinctTeams.Add(teamid);
				}
			}
			int[] teams = new int[distinctTeams.Count];

			for (int i = 0; i < FeldScript.player_count; i++)
			{
				if (!Losers.Contains(i))
				{
					if(i != newLoser || (BaseScripts.Base.BaseList.Count(x => x.Player == newLoser) - 1) > 0)
                    {
						teams[FeldScript.teams[i]]++;
					}
				}
			}


			int teamsLeft = teams.Length;
			foreach (var v in teams)
			{
				if (v == 0)
				{
					teamsLeft -= 1;
				}
			}

			if (teamsLeft == 1)
			{
				return (true);
			}
			return (false);
		}

		#endregion

		/// <summary>
		/// UNet state serialization syncs nothing here, since results travel only by the win
		/// message; returning false reports that nothing changed.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return false;
		}


		/// <summary>
		/// Reads nothing, to match OnSerialize.
		/// </summary>
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}

		private void UNetVersion()
		{
		}
	}
}
