/*
 * Debug helpers that clear every stored achievement, or store each achievement of the main
 * TrophySystem collection in the PlayerPrefs save.
 */
using UnityEngine;
using Brimerel.Singleplayer;
using Brimerel.GooglePlay;
using static Brimerel.GooglePlay.AchievementCollection;

namespace Brimerel.TestAndDebug {
    public class ResetAchievements  : MonoBehaviour{
        public void ResetAllAchievements() {
            PlayerPrefSave.ResetAchievments();
        }

        public void AddAllAchievements() {
            foreach (Achievement achievement in TrophySystem.Main.Collection.Achievements) {

                // Checked first so achievements already stored are not added a second time.
                if (!PlayerPrefSave.AchievmentAlreadyUnlocked(achievement.Trophy.achievmentID)) {
                    PlayerPrefSave.AddAchievment(achievement.Trophy.achievmentID);
                }
            }
        }

    }
}
