/*
 * Shows the stored audio, graphics quality and cloud sync preferences in an options screen, lets
 * the player preview volume changes, and then either saves or reverts them. Each time the menu is
 * enabled it reloads the sliders and toggles from PlayerPrefSave and remembers the volumes as the
 * revert point. ApplySettings pushes the current controls to Audio, QualitySettings and
 * PlayerPrefSave, while RevertSettings restores only the volumes. The slider callbacks drive the
 * AudioMixer directly through a logarithmic conversion.
 */
using Brimerel.Singleplayer;
using UI = UnityEngine.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace Brimerel.UI
{
    public class OptionsMenu : MonoBehaviour
    {
        [SerializeField]
        public AudioMixer mixer;
        public Slider sliderMusic;
        public Slider sliderSound;
        public CustomToggle Graphics;
        public CustomToggle CloudSync;
        /// <summary>
        /// Volumes read from PlayerPrefSave when the menu was last started or enabled;
        /// RevertSettings returns to these.
        /// </summary>
        public float oldValueMusic;
        public float oldValueSound;
        public int oldValueGraphics;
        public UnityEngine.Events.UnityEvent OnBack;
        private void Start()
        {
            sliderMusic.value = Brimerel.Singleplayer.PlayerPrefSave.GetMusic();
            sliderSound.value = Brimerel.Singleplayer.PlayerPrefSave.GetSfx();

            oldValueMusic = Brimerel.Singleplayer.PlayerPrefSave.GetMusic();
            oldValueSound = Brimerel.Singleplayer.PlayerPrefSave.GetSfx();
            sliderMusic.value = oldValueMusic;
            sliderSound.value = oldValueSound;

            // A stored quality of 1 turns the toggle on; any other stored level shows it off.
            Graphics.SetStateImmediate(Brimerel.Singleplayer.PlayerPrefSave.GetQuality() == 1 ? true : false);
            CloudSync.SetStateImmediate(Brimerel.Singleplayer.PlayerPrefSave.GetIsCloudSaved());
        }
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBack.Invoke();
            }
        }
        /// <summary>
        /// Repeats the Start loading so that reopening the menu drops unsaved slider positions and
        /// resets the revert point to the stored values.
        /// </summary>
        private void OnEnable()
        {
            sliderMusic.value = Brimerel.Singleplayer.PlayerPrefSave.GetMusic();
            sliderSound.value = Brimerel.Singleplayer.PlayerPrefSave.GetSfx();
            oldValueMusic = Brimerel.Singleplayer.PlayerPrefSave.GetMusic();
            oldValueSound = Brimerel.Singleplayer.PlayerPrefSave.GetSfx();
            sliderMusic.value = oldValueMusic;
            sliderSound.value = oldValueSound;

            Graphics.SetStateImmediate(Brimerel.Singleplayer.PlayerPrefSave.GetQuality() == 1 ? true : false);
            CloudSync.SetStateImmediate(Brimerel.Singleplayer.PlayerPrefSave.GetIsCloudSaved());
        }
        /// <summary>
        /// Applies the values to the running game first, then persists them; Graphics and CloudSync
        /// are null-checked, so the sliders must be assigned.
        /// </summary>
        public void ApplySettings()
        {
            Audio.SetMusicVolume(sliderMusic.value);
            Audio.SetSoundVolume(sliderSound.value);
            if (Graphics != null) QualitySettings.SetQualityLevel(Graphics.IsActive ? 1 : 0);

            PlayerPrefSave.SetMusic(sliderMusic.value);
            PlayerPrefSave.SetSfx(sliderSound.value);
            if (Graphics != null) PlayerPrefSave.SetQuality(Graphics.IsActive ? 1 : 0);
            if (CloudSync != null) PlayerPrefSave.SetIsCloudSaved(CloudSync.IsActive);
        }
        /// <summary>
        /// Static, so it needs no menu instance; it applies the stored values, and any stored
        /// quality other than 1 selects level 0.
        /// </summary>
        public static void ApplyDefaultSettings()
        {
            Audio.SetMusicVolume(PlayerPrefSave.GetMusic());
            Audio.SetSoundVolume(PlayerPrefSave.GetSfx());
            QualitySettings.SetQualityLevel(PlayerPrefSave.GetQuality() == 1 ? 1 : 0);
        }

        /// <summary>
        /// Only the volumes are restored; the toggles keep their current state and nothing is
        /// written to PlayerPrefSave.
        /// </summary>
        public void RevertSettings()
        {
            sliderMusic.value = oldValueMusic;
            sliderSound.value = oldValueSound;

            Audio.SetMusicVolume(oldValueMusic);
            Audio.SetSoundVolume(oldValueSound);
        }

        public void UpdateMasterVolume()
        {
            new MissingReferenceException("Master volume slider not assigned.");
        }

        public void UpdateMusicVolume()
        {
            // Writes the exposed mixer parameter named Music, converting the slider value with
            // PowToDb.
            mixer.SetFloat("Music", PowToDb(sliderMusic.value));
        }

        public void UpdateSoundVolume()
        {
            mixer.SetFloat("Sound", PowToDb(sliderSound.value));
        }

        /// <summary>
        /// Inverse of PowToDb: 0 gives 1 and 10 gives 1.618.
        /// </summary>
        private float DbToPow(float db)
        {
            return Mathf.Pow(1.618f, (db / 10.0f));
        }

        /// <summary>
        /// Ten times the base-1.618 logarithm: 1 gives 0 and 1.618 gives 10, while values at or
        /// below zero are raised to Mathf.Epsilon so the logarithm stays finite.
        /// </summary>
        private float PowToDb(float pow)
        {
            return 10.0f * Mathf.Log(Mathf.Max(Mathf.Epsilon, pow), 1.618f);
        }
    }
}
