/*
 * Lets the player rate a level in several categories using rows of five stars. OnClickStar stores
 * a category's rating and redraws the stars at full or half opacity. OnRatingGame and OnNoRating
 * both record the level's name and version through PlayerPrefSave and destroy the panel;
 * OnNoRating first sets every rating to -1.
 */
using Newtonsoft.Json;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    public class LevelRating : MonoBehaviour
    {
        public Level Level;
    
        public Text HeaderText;
        public Text[] RatingLabels;
        public string[] RatingLabelText;
        public int[] CurrentRating;
        public Image[] StarImages;

        void Start()
        {
            // Start also writes the header, which Initial does not; both label every category by
            // appending a colon to its text.
            HeaderText.text = "Please rate this level " + Level.Name;
            for (int i = 0; i < RatingLabels.Length; i++)
            {
                RatingLabels[i].text = RatingLabelText[i] + ":";
            }
            UpdateStars();
        }

        public void Initial(Level level)
        {
            this.Level = level;
            for (int i = 0; i < RatingLabels.Length; i++)
            {
                RatingLabels[i].text = RatingLabelText[i] + ":";
            }
            UpdateStars();
        }

        /// <summary>
        /// The string holds a one-based category and a star count separated by a bar: 2|4 sets
        /// CurrentRating[1] to 4.
        /// </summary>
        public void OnClickStar(string value)
        {
            var values = value.Split('|');
            CurrentRating[int.Parse(values[0]) - 1] = int.Parse(values[1]);
            UpdateStars();
        }

        public void OnRatingGame()
        {
            PlayerPrefSave.AddLevelRating(Level.Name, Level.Version);
            Destroy(gameObject);
        }

        public void OnNoRating()
        {
            for (int i = 0; i < CurrentRating.Length; i++)
            {
                CurrentRating[i] = -1;
            }
            PlayerPrefSave.AddLevelRating(Level.Name, Level.Version);
            Destroy(gameObject);
        }

        private void UpdateStars()
        {
            // Stars are laid out in blocks of five, one block per category; block advances each
            // time i reaches the next multiple of five.
            int block = 0;
            for (int i = 0; i < StarImages.Length; i++)
            {
                if (i >= (block + 1) * 5)
                {
                    block++;
                }
            
                // A star is opaque when its position within its block is below that category's
                // rating: ratings {3, 5} over ten stars light stars 0-2 and 5-9 and leave 3 and 4
                // at half alpha; a rating of -1 or 0 lights none.
                if (i - block * 5 < CurrentRating[block])
                {
                    Color c = StarImages[i].color;
                    c.a = 1f;
                    StarImages[i].color = c;
                }
                else
                {
                    Color c = StarImages[i].color;
                    c.a = 0.5f;
                    StarImages[i].color = c;
                }
            }
        }
    }
}
