using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.Singleplayer.NewTutorial
{
    /// <summary>
    /// Class for triggering a specific event at the winning of the game
    /// </summary>
    public class GameWonTrigger : Trigger
    {
        // Flaag if won the game
        private bool isWon;

        // Initialize the trigger and connect the trigger if the rank calculation is visible
        public override void Initialize(TutorialController controller)
        {
            // The listener is added on every Initialize and never removed.
            base.Initialize(controller);
            // Connect event that is called if the rank calculation is finished
            FindObjectOfType<WinScreen>().WinGame.AddListener(OnGameFinishedAndWon);

            isWon = false;
        }

        /// <summary>
        /// Check the win flag
        /// </summary>
        /// <returns></returns>
        public override bool checkTrigger()
        {
            return isWon;
        }

        /// <summary>
        /// Set win flag and desable the win screen
        /// </summary>
        private void OnGameFinishedAndWon()
        {
            isWon = true;
            // The normal win screen is held back so the tutorial can take over after the win.
            FindObjectOfType<WinScreen>().BlockWin();
        }
    }
}
