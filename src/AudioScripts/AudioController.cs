using System.Linq;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Brimerel.AudioScripts {
	/// <summary>
	/// Fade or jumps to have ramping in or out sounds directly or smoothly
	/// </summary>
	public class AudioController : Audio {
		/// <summary>
		/// Static property for finding
		/// </summary>
		public static AudioController main;

		/// <summary>
		/// Testing
		/// </summary>
		public AudioSource[] musicVariants;

		/// <summary>
		/// Current variant for switching over the stages.
		/// </summary>
		public int currentVariant = 0;
		/// <summary>
		/// This has something to do with the last variant logic.
		/// </summary>
		int lastVariant = 0;

		/// <summary>
		/// Time to fade down music at enemy attack start
		/// </summary>
		public float variantTransitionTime = 5f;
		/// <summary>
		/// Default for auto release if enemy attack is not set from 
		/// enemy overworld behaviour position
		/// </summary>
		public float defaultAssaultDuration = 10f;
		/// <summary>
		/// When no enemy attack and the music is fading out soon,
		/// the fade in is important to handle small breaks in
		/// the song with the fadeinSpeed value.
		/// </summary>
		public float fadeinSpeed = 5f;


		/// <summary>
		/// Time to fade out intro music, which is played to bring in the player
		/// with music.
		/// </summary>
		public float introLoopFadeoutTime = 2f;
		/// <summary>
		/// Fade out time to fad ethe music in on sounds.
		/// </summary>
		public float variantIntroFadeoutTime = 3f;
		
		/// <summary>
		/// How long the sound can continue running after the attack has begun.
		/// </summary>
		public float enemyAssaultMusicFadeoutTime = 3f;
		/// <summary>
		/// Delay for fading out the intro music after attack has begun.
		/// </summary>
		public float enemyAssaultFadeoutDelay = 3f;
		/// <summary>
		/// How long it takes to fade the sound out.
		/// </summary>
		public float enemyAssaultFadeoutTime = 0.2f;

		/// <summary>
		/// Fadeout for the music and other music while being attacked or attacking.
		/// </summary>
		public float enemyPushMusicFadeoutTime = 1f;
		/// <summary>
		/// Delay when fadeout begins after the music started played.
		/// </summary>
		public float enemyPushFadeoutDelay = 3f;
		/// <summary>
		/// Fading out effect during the enemy stuff is active.
		/// </summary>
		public float enemyPushFadeoutTime = 0.2f;

		/// <summary>
		/// Fading out effect during end score song gets played.
		/// </summary>
		public float endingFadeoutTime = 1f;

		/// <summary>
		/// Intro props
		/// </summary>
		public AudioSource introLoop, fanfare;
		/// <summary>
		/// Assault props
		/// </summary>
		public AudioSource enemyAssaultIntro, enemyAssaultLoop;
		public float enemyAssaultDelay = 0;
		/// <summary>
		/// Push behind
		/// </summary>
		public AudioSource enemyPushIntro, enemyPushLoop;
		public float enemyPushDelay = 0;
		/// <summary>
		/// Restarting points for sound
		/// </summary>
		bool restartMain = false;
		//how long underAttackMusic plays
		/// <summary>
		/// Global assault flag for underattack
		/// </summary>
		public float underAttack = 0;
		/// <summary>
		/// Flag for another variant with more stuff going on.
		/// </summary>
		public float selfAttacking = 0;

		/// <summary>
		/// Outro
		/// </summary>
		public bool defeat = false;
		public bool victory = false;
		public AudioSource defeatSong, victorySong;
		bool outro = false;

		/// <summary>
		/// Is intro round
		/// </summary>
		bool intro = true;
		bool introFinished = false;

		public void StartGame() {
			fanfare.Play();
			intro = false;
		}

		private void Start() {
			// main points at the last controller to start.
			main = this;
			// This resets the snapshots. Gameplay is cleared before pause, so the default snapshot
			// is the one that ends up active.
			Audio.GameplaySnapshot = false;
			Audio.PauseSnapshot = false;
			Audio.FadeIn(false);
		}

		private void Update() {
			if (Audio.musicVolumeTarget) {
				float gameplayMixerVolume = -80;
				if (!introFinished) {
					// During the intro, -1 keeps the crossfade below from favouring any variant.
					currentVariant = -1;
					if (!intro) {
						float last = introLoop.volume;
						introLoop.volume -= Time.unscaledDeltaTime / introLoopFadeoutTime;
						// The last > 0 check makes the variants start only on the frame the intro
						// first reaches silence.
						if (introLoop.volume <= 0 && last > 0) {
							for (int i = 0; i < musicVariants.Length; i++) {
								musicVariants[i].Play();
							}
						}
						if (introLoop.volume <= 0) {
							musicVariants[0].volume += Time.unscaledDeltaTime / variantIntroFadeoutTime;
						}
						// AudioSource volume is clamped to 0..1, so this is reached once the
						// fade-in completes.
						if (musicVariants[0].volume >= 1) {
							currentVariant = 0;
							introFinished = true;
						}

					} else {
						introLoop.volume += Time.unscaledDeltaTime / Audio.musicVolumeTime;
					}
				}
				// Assault takes priority over push. The timers count down in scaled time and stop
				// while paused, but the fades use unscaled time.
				if (underAttack > 0 && !victory && !defeat) {
					underAttack -= Time.deltaTime;
					// Being attacked cancels the player's push timer.
					selfAttacking = 0;
					if (!enemyAssaultIntro.isPlaying && !enemyAssaultLoop.isPlaying) {
						enemyAssaultIntro.volume = 1;
						// The delay is given in samples, clip frequency times seconds. For
						// example, 44100 Hz times 0.5 s gives 22050 samples.
						enemyAssaultIntro.Play((ulong)(enemyAssaultIntro.clip.frequency * enemyAssaultDelay));
					}
					// Once the intro has played past the delay, it fades and the loop starts, only
					// once. Variants are rewound so they resume from the top after the assault.
					if (enemyAssaultIntro.time >= enemyAssaultFadeoutDelay) {
						enemyAssaultIntro.volume -= Time.unscaledDeltaTime / enemyAssaultFadeoutTime;
						if (!enemyAssaultLoop.isPlaying) {
							enemyAssaultLoop.volume = 1;
							enemyAssaultLoop.Play();
							for (int i = 0; i < musicVariants.Length; i++) {
								musicVariants[i].time = 0;
							}
							if (gameplayMixerVolume <= -80 && !restartMain) {
								restartMain = true;
							}
						}
					}
					for (int i = 0; i < musicVariants.Length; i++) {
						// With a fadeout time of 3, variants at full volume are silent after 3
						// seconds.
						musicVariants[i].volume -= Time.unscaledDeltaTime / enemyAssaultMusicFadeoutTime;
					}
					enemyPushIntro.volume -= Time.unscaledDeltaTime / enemyPushFadeoutTime;
					if (enemyPushIntro.volume <= 0) {
						enemyPushIntro.Stop();
					}
					enemyPushLoop.volume -= Time.unscaledDeltaTime / enemyPushFadeoutTime;
					if (enemyPushLoop.volume <= 0) {
						enemyPushLoop.Stop();
					}
					// Returning here also skips the cutscene handling at the end of Update.
					return;
				} else if (selfAttacking > 0 && !victory && !defeat) {
					selfAttacking -= Time.deltaTime;
					underAttack = 0;
					if (!enemyPushIntro.isPlaying && !enemyPushLoop.isPlaying) {
						enemyPushIntro.volume = 1;
						enemyPushIntro.Play((ulong)(enemyPushIntro.clip.frequency * enemyPushDelay));
					}
					if (enemyPushIntro.time >= enemyPushFadeoutDelay) {
						enemyPushIntro.volume -= Time.unscaledDeltaTime / enemyPushFadeoutTime;
						if (!enemyPushLoop.isPlaying) {
							enemyPushLoop.volume = 1;
							enemyPushLoop.Play();
							for (int i = 0; i < musicVariants.Length; i++) {
								musicVariants[i].time = 0;
							}
							if (gameplayMixerVolume <= -80 && !restartMain) {
								restartMain = true;
							}
						}
					}
					for (int i = 0; i < musicVariants.Length; i++) {
						musicVariants[i].volume -= Time.unscaledDeltaTime / enemyPushMusicFadeoutTime;
					}
					enemyAssaultIntro.volume -= Time.unscaledDeltaTime / enemyPushFadeoutTime;
					if (enemyAssaultIntro.volume <= 0) {
						enemyAssaultIntro.Stop();
					}
					enemyAssaultLoop.volume -= Time.unscaledDeltaTime / enemyPushFadeoutTime;
					if (enemyAssaultLoop.volume <= 0) {
						enemyAssaultLoop.Stop();
					}
					return;
				} else {
					restartMain = false;
					// The outro flag starts an ending song only once. If victory and defeat are
					// both set, only the defeat song plays.
					if (defeat && !defeatSong.isPlaying && !outro) {
						currentVariant = -1;
						defeatSong.Play();
						outro = true;
					}
					if (victory && !victorySong.isPlaying && !outro) {
						currentVariant = -1;
						victorySong.Play();
						outro = true;
					}
					if (victory || defeat) {
						enemyAssaultIntro.volume -= Time.unscaledDeltaTime / endingFadeoutTime;
						enemyAssaultLoop.volume -= Time.unscaledDeltaTime / endingFadeoutTime;
						enemyPushIntro.volume -= Time.unscaledDeltaTime / endingFadeoutTime;
						enemyPushLoop.volume -= Time.unscaledDeltaTime / endingFadeoutTime;
						for (int i = 0; i < musicVariants.Length; i++) {
							musicVariants[i].volume -= Time.unscaledDeltaTime / endingFadeoutTime;
						}
						// Once the game has ended, variants are not faded back in.
					} else {
						for (int i = 0; i < musicVariants.Length; i++) {
							// This is the crossfade. The current variant rises and the others fall
							// at 1/variantTransitionTime per second. With a time of 5, a full swap
							// takes 5 seconds.
							musicVariants[i].volume += ((i == currentVariant) ? 1 : -1) * Time.unscaledDeltaTime / variantTransitionTime;
						}
						if (currentVariant != -1) {
							// Exact equality works because volume is clamped. lastVariant only
							// updates once a variant is fully up.
							if (musicVariants[currentVariant].volume == 1) {
								lastVariant = currentVariant;
							}
							if (currentVariant == lastVariant) {
								// A variant already fully reached gets an extra rise of
								// 1/fadeinSpeed, so it recovers quickly after a dip.
								musicVariants[currentVariant].volume +=  Time.unscaledDeltaTime / fadeinSpeed;
							}
						}
						enemyAssaultIntro.volume -= Time.unscaledDeltaTime / fadeinSpeed;
						// Clamping lets volume hit exactly 0. Stems then stop, so they restart
						// from their intro on the next trigger.
						if (enemyAssaultIntro.volume == 0) {
							enemyAssaultIntro.Stop();
						}
						enemyAssaultLoop.volume -= Time.unscaledDeltaTime / fadeinSpeed;
						if (enemyAssaultLoop.volume == 0) {
							enemyAssaultLoop.Stop();
						}
						enemyPushIntro.volume -= Time.unscaledDeltaTime / fadeinSpeed;
						if (enemyPushIntro.volume == 0) {
							enemyPushIntro.Stop();
						}
						enemyPushLoop.volume -= Time.unscaledDeltaTime / fadeinSpeed;
						if (enemyPushLoop.volume == 0) {
							enemyPushLoop.Stop();
						}
					}
				}
			} else {
				// A positive musicVolumeTime fades everything over that many seconds. Zero or less
				// silences it at once. Cutscene music is handled separately below.
				if (Audio.musicVolumeTime > 0) {
					for (int i = 0; i < musicVariants.Length; i++) {
						musicVariants[i].volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					}
					introLoop.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					enemyAssaultIntro.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					enemyAssaultLoop.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					enemyPushIntro.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					enemyPushLoop.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					victorySong.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
					defeatSong.volume -= Time.unscaledDeltaTime / Audio.musicVolumeTime;
				} else {
					for (int i = 0; i < musicVariants.Length; i++) {
						musicVariants[i].volume = 0;
					}
					introLoop.volume = 0;
					enemyAssaultIntro.volume = 0;
					enemyAssaultLoop.volume = 0;
					enemyPushIntro.volume = 0;
					enemyPushLoop.volume = 0;
					victorySong.volume = 0;
					defeatSong.volume = 0;
				}
			}
			// The cutscene fade is independent of musicVolumeTarget, but it is skipped on frames
			// that returned earlier (an assault or a push).
			if (cutsceneMusic != null) {
				if (Audio.cutsceneVolumeTarget) {
					if (Audio.cutsceneVolumeTime > 0) {
						cutsceneMusic.volume += Time.unscaledDeltaTime / Audio.cutsceneVolumeTime;
					} else {
						cutsceneMusic.volume = 1;
					}
				} else {
					if (Audio.cutsceneVolumeTime > 0) {
						cutsceneMusic.volume -= Time.unscaledDeltaTime / Audio.cutsceneVolumeTime;
					} else {
						cutsceneMusic.volume = 0;
					}
				}
			}
		}

		/// <summary>
		/// Simple restart source for music.
		/// </summary>
		public void RestartIngameMusic() {
			// This hides the base method instead of overriding it, so a call through an Audio
			// reference runs the base version.
			for (int i = 0; i < musicVariants.Length; i++) {
				musicVariants[i].time = 0;
			}
			introLoop.time = 0;
			enemyAssaultIntro.time = 0;
			enemyAssaultLoop.time = 0;
			enemyPushIntro.time = 0;
			enemyPushLoop.time = 0;
		}

		/// <summary>
		/// Set global assault
		/// </summary>
		public void SetPlayerAssault() {
			// A new trigger resets the timer to the full duration; it does not add time.
			selfAttacking = defaultAssaultDuration;
		}

		/// <summary>
		/// Set global assault for the enemy view.
		/// </summary>
		public void SetEnemyAssault() {
			underAttack = defaultAssaultDuration;
		}

		public void UnderAttack() {
		}
	}
}
