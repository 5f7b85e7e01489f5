/*
 * Shows details for one overworld level. An unlocked level gets its name, three star animators,
 * its best time and an optional leaderboard button; a locked one gets its name and the crystal
 * count needed. SetLevel fills the panel from a level button and its save. Update runs the star
 * animations at a huge speed until both are set and for 0.2 seconds after, so the stars reach
 * their states almost at once before normal speed resumes.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Brimerel.Leaderboards;
using Brimerel.Singleplayer;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace Brimerel.UI
{
    public class LevelPanel : MonoBehaviour
    {

        /// <summary>
        /// Both references stay null until SetLevel runs; Update uses that to tell whether a level
        /// has been shown.
        /// </summary>
        private OverworldLevelButton levelButton;
        private LevelSave levelSave;

        //References
        public GameObject unlockedPanel;
        public GameObject lockedPanel;
        public Text levelNameText;
        public Animator star1;
        public Animator star2;
        public Animator star3;
        public Text besttimeText;
        public GameObject LeaderBoardButton; //only show if has LB
        public Text crystalsNeededText;
        
        private float speedTimer = 0f;

        // Use this for initialization
        void Start()
        {
            // Each star animator receives ToggleMode once at startup.
            star1.SetTrigger("ToggleMode");
            star2.SetTrigger("ToggleMode");
            star3.SetTrigger("ToggleMode");
        }

        public void SetLevel(OverworldLevelButton levelButton, LevelSave levelSave)
        {
            this.levelButton = levelButton;
            this.levelSave = levelSave;
            
            levelNameText.text = levelButton.levelFile.Name;
            
            if (levelButton.Meta.levelUnlocked)
            {
                lockedPanel.SetActive(false);
                unlockedPanel.SetActive(true);
                
                // Each star's Active flag mirrors one achievement in the save: victory, invincible
                // and hidden.
                star1.SetBool("Active", levelSave.VictoryStar);
                star2.SetBool("Active", levelSave.InvincibleStar);
                star3.SetBool("Active", levelSave.HiddenStar);
                
                // TimeSpan.Parse throws on text it cannot read; only minutes and seconds are
                // shown, so a stored 01:02:03 displays as 02:03.
                TimeSpan time = TimeSpan.Parse(levelSave.Time);
                besttimeText.text = time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");

                // The leaderboard button is shown only when the level file has a leaderboard.
                if (Leaderboards.Leaderboards.LevelHasLeaderBoard(levelButton.levelFile))
                {
                    LeaderBoardButton.SetActive(true);
                }
                else
                {
                    LeaderBoardButton.SetActive(false);
                }
            }
            else
            {
                lockedPanel.SetActive(true);
                unlockedPanel.SetActive(false);
                
                crystalsNeededText.text = "x " + levelButton.crystalCount;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (levelButton == null || levelSave == null)
            {
                // A speed of 100000 pushes the star animations to their end almost at once while
                // the panel has no level.
                star1.speed = 100000;
                star2.speed = 100000;
                star3.speed = 100000;
                speedTimer = 0.2f;
            }
            else
            {
                if (speedTimer <= 0)
                {
                    star1.speed = 1;
                    star2.speed = 1;
                    star3.speed = 1;
                }
                else
                {
                    speedTimer -= Time.deltaTime;
                }
            }
        }
    }
}
