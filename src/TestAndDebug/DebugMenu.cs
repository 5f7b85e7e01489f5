/*
 * Debug panel that fills a dropdown with Unity's quality levels and applies the chosen one, wipes
 * saved progress, or marks the listed worlds and all their levels as finished and unlocked in the
 * PlayerPrefs save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brimerel.Singleplayer;

namespace Brimerel.TestAndDebug {
    public class DebugMenu : MonoBehaviour {

        public Dropdown QualityDropdown;
        public List<WorldAsset> Worlds;

        void Start() {
            // Names are appended in QualitySettings.names order, and ChangeQuality passes the
            // selected index straight to SetQualityLevel, so the two lists have to line up.
            foreach (string name in QualitySettings.names) {
                QualityDropdown.options.Add(new Dropdown.OptionData() { text = name });
            }
            QualityDropdown.value = QualitySettings.GetQualityLevel();
            // Needed so the caption shows the preselected level rather than the old text.
            QualityDropdown.RefreshShownValue();

        }

        public void ResetAll() {
            PlayerPrefs.SetInt("FirstStart", 0);
            PlayerPrefSave.ResetSaveFile();
        }

        public void AddAllLevel() {
            foreach (WorldAsset world in Worlds) {
                foreach (LevelScripts.Level level in world.Levels) {
                    // Marks every level of every listed world as finished with a fresh save of it.
                    PlayerPrefSave.AddFinishedLevels(level.Name, new LevelSave(level), false);
                }
                // The meta is flagged unlocked and then written back through AddWorldMeta.
                world.GetMeta().worldAlreadyUnlocked = true;
                PlayerPrefSave.AddWorldMeta(world.GetMeta());
            }
        }

        public void ChangeQuality(int quality) {
            QualitySettings.SetQualityLevel(quality);
        }
    }
}
