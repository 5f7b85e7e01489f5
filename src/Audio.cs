using System.Collections;
using System.Collections.Generic;
using Brimerel.AudioScripts;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Brimerel {
	/// <summary>
	/// Audiocontroller with sound region mixer and restart bevaviour options
	/// </summary>
	public class Audio : MonoBehaviour {
		/// <summary>
		/// Input <see cref="AudioMixer"/> for manipulating the sound on saved paths.
		/// </summary>
		public AudioMixer audioMixer;
		/// <summary>
		/// Mixer for internal usage
		/// </summary>
		private static AudioMixer mixer;
		/// <summary>
		/// get/set for audioMixer property.
		/// </summary>
		[SerializeField]
		public static AudioMixer Mixer {
			get {
				if (mixer == null) {
					// Looks the mixer up lazily. If none can be found, this returns null.
					checkMixer();
				}
				return mixer;
			}
			set {
				checkMixer();
				mixer = value;
			}
		}
		public AudioSource cutsceneMusic;
		/// <summary>
		/// Gbal general snapshot-value from mixer
		/// </summary>
		public static AudioMixerSnapshot snapshotDefault;
		/// <summary>
		/// Peace-Time snapshot-value from mixer
		/// </summary>
		public static AudioMixerSnapshot snapshotGameplay;
		/// <summary>
		/// Pause-Time snapshot-value from mixer
		/// </summary>
		public static AudioMixerSnapshot snapshotPause;
		/// <summary>
		/// Flag for peace-time on-off position
		/// </summary>
		private static bool gameplaySnapshot;
		/// <summary>
		/// Flag for pause-on-off position
		/// </summary>
		private static bool pauseSnapshot;
		/// <summary>
		/// Peace-SnapshotFlag
		/// </summary>
		public static bool GameplaySnapshot {
			get {
				return gameplaySnapshot;
			}
			set {
				// Gameplay/default transitions are skipped while paused, but the flag is still
				// stored. That lets unpausing pick the matching snapshot.
				if (gameplaySnapshot != value && !pauseSnapshot) {
					checkMixer();
					if (value) {
						snapshotGameplay.TransitionTo(0.5f);
					} else {
						snapshotDefault.TransitionTo(0.5f);
					}
				}
				gameplaySnapshot = value;
			}
		}
		/// <summary>
		/// Pause-SnapshotFlag
		/// </summary>
		public static bool PauseSnapshot {
			get {
				return pauseSnapshot;
			}
			set {
				// Pause transitions are instant. Leaving pause returns to gameplay or default
				// according to the stored gameplay flag.
				if (pauseSnapshot != value) {
					checkMixer();
					if (gameplaySnapshot) {
						if (value) {
							snapshotPause.TransitionTo(0);
						} else {
							snapshotGameplay.TransitionTo(0);
						}
					} else {
						if (value) {
							snapshotPause.TransitionTo(0);
						} else {
							snapshotDefault.TransitionTo(0);
						}
					}
				}
				pauseSnapshot = value;
			}
		}

		/// <summary>
		/// Sound types are divided and can be sliders on the options menus.
		/// </summary>
		public enum AudioType {
			master = 0,
			music = 1,
			sound = 2
		}

		/// <summary>
		/// Gets the music volume goal
		/// </summary>
		public static bool musicVolumeTarget = true;
		/// <summary>
		/// Goal time in seconds for the music volume fade
		/// </summary>
		public static float musicVolumeTime = 0;
		/// <summary>
		/// Determines if the cutscene song should play or not
		/// </summary>
		public static bool cutsceneVolumeTarget = false;
		/// <summary>
		/// Determines time until the cutscene fade is in or out
		/// </summary>
		public static float cutsceneVolumeTime;
		/// <summary>
		/// Factor to define audio deltatime
		/// </summary>
		private static float audioDeltaFactor;

		/// <summary>
		/// Searches in this order: overworld controller, controller, boss controller, then any
		/// Audio. The call that finds a controller mixer goes on to load the snapshots. The Audio
		/// fallback returns false. The controller lookups need musicVariants[0] or intro to be
		/// assigned.
		/// </summary>
		private static bool checkMixer() {
			if (Audio.mixer == null) {
				var controllerOverworld = FindObjectOfType<OverworldAudioController>();
				if (controllerOverworld != null) {
					Audio.mixer = controllerOverworld.musicVariants[0].outputAudioMixerGroup.audioMixer;
					return checkMixer();
				}
				var controller = FindObjectOfType<AudioController>();
				if (controller != null) {
					Audio.mixer = controller.musicVariants[0].outputAudioMixerGroup.audioMixer;
					return checkMixer();
				}
				var controllerB = FindObjectOfType<BossAudioController>();
				if (controllerB != null) {
					Audio.mixer = controllerB.intro.outputAudioMixerGroup.audioMixer;
					return checkMixer();
				}
				if (Audio.mixer == null) {
					var a = FindObjectOfType<Audio>();
					if (a != null) {
						Audio.mixer = FindObjectOfType<Audio>().audioMixer;
					}
				}
				return false;
			}
			if (Audio.mixer != null) {
				// Snapshots are looked up by name on every call once a mixer exists. These names
				// must match the mixer asset.
				Audio.snapshotDefault = Mixer.FindSnapshot("Default");
				Audio.snapshotGameplay = Mixer.FindSnapshot("Gameplay");
				Audio.snapshotPause = Mixer.FindSnapshot("Pause");
			}
			return true;
		}

		/// <summary>
		/// Restart music 
		/// </summary>
		public void RestartIngameMusic() {

		}

		/// <summary>
		/// Restart cutscene music
		/// </summary>
		public void RestartCutsceneMusic() {
			cutsceneMusic.Stop();
			cutsceneMusic.Play();
		}

		private void Start() {
			checkMixer();
		}

		/// <summary>
		/// Set master volume value
		/// </summary>
		/// <param name="f"></param>
		public static void SetMasterVolume(float f) {
			// Nothing is set when checkMixer reports false, for example while no mixer can be
			// found.
			if (!checkMixer()) {
				return;
			}
			f = Mathf.Clamp01(f);
			// The exposed parameter must exist in the mixer. A volume of 0.5 gives 10 * log base
			// 1.618 of 0.5, about -14.4. A volume of 0 is raised to Epsilon, which gives about
			// -2146.
			Mixer.SetFloat("Master", PowToDb(f));
		}

		/// <summary>
		/// Set music volume value
		/// </summary>
		/// <param name="f"></param>
		public static void SetMusicVolume(float f) {
			if (!checkMixer()) {
				return;
			}
			f = Mathf.Clamp01(f);
			Mixer.SetFloat("Music", PowToDb(f));
		}


		/// <summary>
		/// Set sound volume value
		/// </summary>
		/// <param name="f"></param>
		public static void SetSoundVolume(float f) {
			if (!checkMixer()) {
				return;
			}
			f = Mathf.Clamp01(f);
			Mixer.SetFloat("Sound", PowToDb(f));
		}

		/// <summary>
		/// Action for the slider values
		/// </summary>
		/// <param name="t"></param>
		public void SliderValueChanged(string t) {
			// The Slider must be on this same GameObject. Names other than the three listed are
			// ignored.
			var slider = GetComponent<Slider>();
			if (slider != null) {
				switch (t) {
					case "master":
						SetMasterVolume(slider.value);
						break;
					case "music":
						SetMusicVolume(slider.value);
						break;
					case "sound":
						SetSoundVolume(slider.value);
						break;
				}
			}
		}

		/// <summary>
		/// Fade o master audio volume up
		/// </summary>
		/// <param name="immediate"></param>
		public static void FadeIn(bool immediate = false) {
			var a = FindObjectOfType<Audio>();
			if (a != null) {
				// Fades act on the first Audio found. Stopping its coroutines cancels a fade still
				// running in the other direction.
				a.StopAllCoroutines();
				if (immediate) {
					fadeVolume = 1;
					// Fades drive "MasterFade", which is kept apart from the user-set "Master"
					// volume.
					Mixer.SetFloat("MasterFade", PowToDb(fadeVolume));
				} else {
					a.StartCoroutine("FadingIn");
				}
			}
		}
		/// <summary>
		/// Fade down action
		/// </summary>
		/// <param name="immediate"></param>
		public static void FadeOut(bool immediate = false) {
			var a = FindObjectOfType<Audio>();
			if (a != null) {
				a.StopAllCoroutines();
				if (immediate) {
					fadeVolume = 0;
					Mixer.SetFloat("MasterFade", PowToDb(fadeVolume));
				} else {
					a.StartCoroutine("FadingOut");
				}
			}
		}

		private static float fadeTime = 1f;
		protected static float fadeVolume = 1f;
		private static float fadeDeltaTime = 0.05f;

		/// <summary>
		/// Updating fading ouf/in external action
		/// </summary>
		private void LateUpdate() {
			float volume = 0;
			Mixer.GetFloat("Master", out volume);
			// Reads Master back as linear, adds audioDeltaFactor per unscaled second, and clamps
			// to 0..1. A factor of zero only round-trips the value.
			volume = Mathf.Clamp01(DbToPow(volume) + Time.unscaledDeltaTime * audioDeltaFactor);
			Mixer.SetFloat("Master", PowToDb(volume));
		}

		/// <summary>
		/// Fading logic
		/// </summary>
		/// <returns></returns>
		IEnumerator FadingOut() {
			while (true) {
				// Steps run on real time, so fades continue while timeScale is 0. With fadeTime 1
				// and a step of 0.05, a full fade takes 20 steps, about one second.
				yield return WaitForRealSeconds(fadeDeltaTime);
				fadeVolume = Mathf.Clamp01(fadeVolume - (1f / fadeTime) * fadeDeltaTime);
				Mixer.SetFloat("MasterFade", PowToDb(fadeVolume));
				// Clamp01 makes this exact comparison reachable, even when repeated 0.05 steps
				// leave a tiny remainder.
				if (fadeVolume == 0) {
					StopCoroutine("FadingOut");
					break;
				}
			}
		}

		/// <summary>
		/// Fading logic reverse
		/// </summary>
		/// <returns></returns>
		IEnumerator FadingIn() {
			while (true) {
				yield return WaitForRealSeconds(fadeDeltaTime);
				fadeVolume = Mathf.Clamp01(fadeVolume + (1f / fadeTime) * fadeDeltaTime);
				Mixer.SetFloat("MasterFade", PowToDb(fadeVolume));
				if (fadeVolume == 1) {
					StopCoroutine("FadingIn");
					break;
				}
			}
		}
		/// <summary>
		/// Extended version for realtime
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public static IEnumerator WaitForRealSeconds(float time) {
			var start = Time.realtimeSinceStartup;
			// realtimeSinceStartup ignores timeScale, unlike WaitForSeconds.
			while (Time.realtimeSinceStartup < start + time) {
				yield return null;
			}
		}

		/// <summary>
		/// Converter
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public static float DbToPow(float db)
		{
			// Inverse of PowToDb using the same base 1.618. For example, -14.4 gives roughly 0.5.
			return Mathf.Pow(1.618f, db / 10f);
		}

		/// <summary>
		/// Converter
		/// </summary>
		/// <param name="pow"></param>
		/// <returns></returns>
		public static float PowToDb(float pow)
		{
			return 10 * Mathf.Log(Mathf.Max(Mathf.Epsilon, pow), 1.618f);
		}
	}

}
