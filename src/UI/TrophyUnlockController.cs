/*
 * Presents newly unlocked trophies one at a time when the scene starts. Start collects every
 * trophy whose saved achievement has FirstUnlock set, clears that flag, hides tips and the element
 * panel, and blocks level loading. NextTrophy requests the next entry, and Update then dequeues
 * one trophy and restarts the panel animation for it. After EnableInput, a mouse release fades the
 * panel. When the queue is empty, level loading is unblocked.
 */
using System.Collections.Generic;
using Brimerel.Enumerations;
using Brimerel.GooglePlay;
using Brimerel.Singleplayer;
using static Brimerel.Singleplayer.SaveModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class TrophyUnlockController : MonoBehaviour
    {

        public GameObject tips;
        public GameObject ElementPanel;
        public Animator trophyPanel;
        public Image trophyImage;

        public TrophyAsset[] trophies;
        private TrophyAsset currentTrophy;
        
        private bool inputEnabled = false;
        private bool continueTrophy = false;

        private Queue<TrophyAsset> unlockedTrophies = new Queue<TrophyAsset>();

        private void Start()
        {
            var achievements = PlayerPrefSave.GetAllAchievements();
            foreach (var achievement in achievements)
            {
                if (achievement.Value.FirstUnlock)
                {
                    foreach (var item in TrophySystem.Main.Collection.Achievements)
                    {
                        // Matched by achievmentID; each collection entry with that ID is enqueued.
                        if (item.Trophy.achievmentID == achievement.Key)
                        {
                            unlockedTrophies.Enqueue(item.Trophy);
                            // Clears the flag on the loaded entry, so the trophy is not queued
                            // again from it.
                            achievement.Value.FirstUnlock = false;
                        }
                    }
                }
            }

            if (unlockedTrophies.Count > 0)
            {
                tips.SetActive(false);
                ElementPanel.SetActive(false);
                continueTrophy = true;
                LevelManager.main.blockLoading = true;
                trophyPanel.SetTrigger("Fade");
            }
            else
            {
                // With nothing to show, the object is deactivated and its Update stops running.
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            if (inputEnabled)
            {
                // Accepts one release per shown trophy, because inputEnabled is cleared straight
                // after.
                if (Input.GetMouseButtonUp(0))
                {
                    trophyPanel.SetTrigger("Fade");
                    inputEnabled = false;
                }
            }

            if (continueTrophy)
            {
                // An empty queue ends the sequence and releases level loading.
                if (unlockedTrophies.Count == 0)
                {
                    continueTrophy = false;
                    LevelManager.main.blockLoading = false;
                    return;
                }
                    
                currentTrophy = unlockedTrophies.Dequeue();
                
                trophyPanel.gameObject.SetActive(true);
                trophyPanel.SetTrigger("Restart");

                trophyImage.sprite = currentTrophy.thumbnail;
                // The image is lifted by 0.8 of the trophy's offset.
                trophyImage.rectTransform.localPosition = new Vector3(0f, currentTrophy.trophyOffset * 0.8f, 0f);
                    
                // Cleared after one trophy, so each NextTrophy call shows exactly one trophy.
                continueTrophy = false;
            }
               
        }
        
        public void EnableInput()
        {
            inputEnabled = true;
        }

        public void NextTrophy()
        {
            continueTrophy = true;
        }
    }
}
