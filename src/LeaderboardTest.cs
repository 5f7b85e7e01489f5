/*
 * A test screen for leaderboard reading. On start it spawns the ScreenLog object and sets up the
 * Play Games platform with saved games enabled and debug logging on. It then activates the
 * platform and authenticates the local user. If that succeeds, it fetches the leaderboard for
 * Level and writes to Text whether the data is valid, the approximate entry count against the
 * number of scores loaded, and each entry's name and value. If it fails, it only writes a log
 * line.
 */
using Brimerel.LevelScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brimerel.Leaderboards;

public class LeaderboardTest : MonoBehaviour {

    [SerializeField]
    private Text Text;

    [SerializeField]
    private Level Level;

    [SerializeField] private GameObject ScreenLog;

    private void Start() {
        Instantiate(ScreenLog);
        var config =
            new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .EnableSavedGames().Build();
        // Configuration is applied before Activate, and Activate before Authenticate, so that
        // Social.localUser goes through the Play Games platform.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(OnProcessAuthentication);
    }

    private void Update() {
    }

    private void OnProcessAuthentication(bool success) {
        if (success) {
            Text.text = string.Empty;


            // The callback starts by assigning to Text rather than appending, so every result it
            // receives replaces what was shown before.
            Leaderboards.GetLeaderboardByLevel(Level,
                leaderboard => {
                    Text.text = "Leaderboard data valid: " + leaderboard.Origin.Valid;
                    Text.text += "\n approx:" + leaderboard.Origin.ApproximateCount + " have " +
                                 leaderboard.Origin.Scores.Length;
                    foreach (LeaderBoardElement leaderBoardElement in leaderboard.List) {
                        Text.text += string.Format("\n {0}    {1}", leaderBoardElement.Name, leaderBoardElement.Value);

                    }
                    
                }, false);
        }
        else {
            Debug.Log("Notification logged in");
        }
    }
}
