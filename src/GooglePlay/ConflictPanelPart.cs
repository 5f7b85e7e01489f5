using Brimerel.Singleplayer;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.GooglePlay
{
    /// <summary>
    /// One side of the save conflict panel: stars, finished levels, play time and save time of a
    /// save. Without a save every text shows "-".
    /// </summary>
    public class ConflictPanelPart : MonoBehaviour
    {
        public Text starsText;
        public Text levelsText;
        public Text playTimeText;
        public Text saveTimeText;

        public void Init(SaveModel save)
        {
            if (save == null)
            {
                starsText.text = levelsText.text = playTimeText.text = saveTimeText.text = "-";
                return;
            }

            starsText.text = save.CurrentStars.ToString();
            levelsText.text = save.FinishedLevels.Count.ToString();
            TimeSpan playTime = TimeSpan.FromSeconds(save.PlayTimeSeconds);
            playTimeText.text = string.Format("{0}:{1:D2}:{2:D2}", (int)playTime.TotalHours, playTime.Minutes, playTime.Seconds);
            saveTimeText.text = save.SaveTime.ToString("g");
        }
    }
}
