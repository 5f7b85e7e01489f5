/*
 * Pauses and resumes play from a menu. Opening sets the timescale to 0, turns on the audio pause
 * snapshot, hides the speed and menu buttons, the tutorial and the main UI, deactivates the listed
 * skills and blurs the camera. Closing reverses these steps and restores the speed chosen on the
 * speed button.
 */
using UnityEngine;
using UnityEngine.UI;
using Brimerel.Skills;

namespace Brimerel.UI
{
    public class PauseMenu : MonoBehaviour {

        public bool PauseMenuIsOpened = false;

        private CustomBlur blur;

        [SerializeField]
        private AbilityScript[] skillscripts;

        /// <summary>
        /// Tutorial visibility saved by OpenPauseMenu and restored by ClosePauseMenu; if the menu
        /// is closed without having been opened, it is false and the tutorial ends up hidden.
        /// </summary>
        private bool tutorialActive;

        #region Unity methods

        public void SetPauseMenuIsOpened(bool b)
        {
            PauseMenuIsOpened = b;
        }

        public void OpenPauseMenu()
        {
            Audio.PauseSnapshot = true;
            Time.timeScale = 0;

            if (AudioScripts.ownSfxAudioController.main != null)
            {
                AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.Button);
            }

            CollectionUI.main.speedButton.gameObject.SetActive(false);
            CollectionUI.main.MenuButton.SetActive(false);
            tutorialActive = CanvasCollection.main.tutorial.activeSelf;
            CanvasCollection.main.tutorial.SetActive(false);

            foreach (AbilityScript ability in skillscripts)
            {
                ability.deaktivateSkill();
            }
            
            // The blur component is fetched from the main camera on first use and kept for later
            // calls.
            if (blur == null)
                blur = Camera.main.GetComponent<CustomBlur>();

            blur.SetBlur(true);

            gameObject.SetActive(true);
            CollectionGUI.main.gameObject.SetActive(false);
            CollectionUI.main.gameObject.SetActive(false);
            PauseMenuIsOpened = true;
        }

        public void ClosePauseMenu()
        {
            Audio.PauseSnapshot = false;
            // Restores the selected game speed rather than 1, so a game that was sped up stays
            // sped up.
            Time.timeScale = CollectionUI.main.speedButton.CurrentSpeed;

            if (AudioScripts.ownSfxAudioController.main != null)
            {
                AudioScripts.ownSfxAudioController.main.PlaySound(AudioScripts.ownSfxAudioController.SfxSoundTypes.Button);
            }

            CollectionUI.main.speedButton.gameObject.SetActive(true);
            CollectionUI.main.MenuButton.SetActive(true);
            CanvasCollection.main.tutorial.SetActive(tutorialActive);
            
            // Calls Released on every ability button, alongside the skills that were deactivated
            // on opening.
            foreach (AbilityButton abilityButton in CollectionUI.main.AbilityButtons)
            {
                abilityButton.Released();
            }
            
            if (blur == null)
                blur = Camera.main.GetComponent<CustomBlur>();

            blur.SetBlur(false);

            gameObject.SetActive(false);
            CollectionGUI.main.gameObject.SetActive(true);
            CollectionUI.main.gameObject.SetActive(true);
            // The options screen is hidden along with the menu, so closing leaves neither one
            // open.
            CanvasCollection.main.optionsScreen.SetActive(false);
            PauseMenuIsOpened = false;
        }

        #endregion
    }
}
