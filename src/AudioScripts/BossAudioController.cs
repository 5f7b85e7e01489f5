/*
 * Drives the boss fight's layered music from one-frame request flags. A pre-game track fades in;
 * StartGame starts an intro that hands over to music variant 0; StartInterlude plays an interlude
 * that hands over to variant 1. Setting victory or defeat plays an ending song while the variants
 * fade out. Update advances these steps only while the inherited musicVolumeTarget is true, and
 * otherwise fades or cuts every music source to silence. All fades use unscaled time, so they keep
 * running when the time scale is zero.
 */
using com.rfilkov.visualizer;
using UnityEngine;

namespace Brimerel.AudioScripts
{
    public class BossAudioController : Audio
    {
        public static BossAudioController main;

        public AudioSource preGame;
        public float preGameFadeinTime;
        public float preGameFadeoutTime;

        public AudioSource intro;

        public AudioSource[] musicVariants;
        public AudioSource interlude;

        public bool gameStarts;
        public bool interludeStarts;

        public bool defeat;
        public AudioSource defeatSong;

        public bool victory;
        public AudioSource victorySong;
        
        public float musicVolume = 1;
        public float introVolume = 0.8f;

        /// <summary>
        /// -1 means no variant is active, and the intro and interlude hand-overs happen only while
        /// it is -1. A value of 0 or more set before Start plays that variant at once.
        /// </summary>
        public int currentVariant = -1;
        public float variantIntroDelay = 10f;
        public float variantIntroTime = 0.5f;
        public float variantInterludeDelay = 8.5f;
        public float variantInterludeTime = 0.5f;
        
        public float endingFadeoutTime = 1;
        
        private bool outro;

        /// <summary>
        /// These latches let each hand-over happen once, even if its request flag is raised again
        /// later.
        /// </summary>
        private bool gameHasStarted;
        private bool gameHasInterluted;
        
        void Start()
        {
            preGame.Play();

            GameplaySnapshot = false;
            PauseSnapshot = false;
            
            foreach(AudioSource source in musicVariants)
            {
                source.Stop();
            }
            if(currentVariant >= 0 && currentVariant < musicVariants.Length)
            {
                musicVariants[currentVariant].Play();
            }

            main = this;

            FadeIn(true);
        }

        // Update is called once per frame
        void Update()
        {
            if(musicVolumeTarget)
            {
                if(preGame.isPlaying && !intro.isPlaying)
                {
                    // Ramps linearly. With preGameFadeinTime 2 and musicVolume 1, the volume grows
                    // by about 0.5 per second and is full after 2 seconds; it stops rising once
                    // the intro plays.
                    preGame.volume += Time.unscaledDeltaTime / preGameFadeinTime * musicVolume;
                }

                // gameStarts lasts only one frame because Update clears it at the end, so a
                // StartGame made while musicVolumeTarget is false is dropped.
                if (gameStarts && !intro.isPlaying && currentVariant == -1 && !gameHasStarted)
                {
                    intro.time = 0.31666666f;
                    intro.Play();
                }

                if(intro.isPlaying)
                {
                    preGame.volume -= Time.unscaledDeltaTime / preGameFadeoutTime;

                    // Once the intro is past variantIntroDelay seconds (10 by default), variant 0
                    // starts and the crossfade step below raises it; this needs at least one
                    // variant.
                    if(intro.time > variantIntroDelay && currentVariant == -1)
                    {
                        currentVariant = 0;
                        musicVariants[currentVariant].Play();
                        gameHasStarted = true;
                    }

                    // The pre-game track is stopped only after the active variant has faded all
                    // the way up to musicVolume, so there is no gap between the two.
                    if(currentVariant != -1 && musicVariants[currentVariant].volume >= musicVolume)
                    {
                        preGame.Stop();
                    }

                    intro.volume = introVolume;
                }
                
                // StartInterlude may be called every frame, and the isPlaying check and
                // gameHasInterluted latch keep the interlude from restarting. Setting
                // currentVariant to -1 suspends the crossfade so the loop below can fade the
                // variants out.
                if (interludeStarts && !interlude.isPlaying && !gameHasInterluted)
                {
                    currentVariant = -1;
                    interlude.volume = musicVolume;
                    interlude.Play();
                }

                if(interlude.isPlaying)
                {
                    foreach (AudioSource source in musicVariants)
                    {
                        // With variantInterludeTime 0.5 and musicVolume 1, each variant loses 2
                        // volume per second, so a full variant is silent after half a second.
                        source.volume -= Time.unscaledDeltaTime / variantInterludeTime * musicVolume;
                    }
                    
                    // At variantInterludeDelay seconds into the interlude (8.5 by default),
                    // variant 1 starts at full volume; this needs at least two variants.
                    if(interlude.time >= variantInterludeDelay && currentVariant == -1)
                    {
                        currentVariant = 1;
                        
                        musicVariants[currentVariant].Play();
                        musicVariants[currentVariant].volume = musicVolume;
                        gameHasInterluted = true;
                    }
                }

                // outro is shared, so only the first of defeat or victory plays its song.
                if (defeat && !defeatSong.isPlaying && !outro)
                {
                    currentVariant = -1;
                    defeatSong.Play();
                    outro = true;

                }
                if (victory && !victorySong.isPlaying && !outro)
                {
                    currentVariant = -1;
                    victorySong.Play();
                    outro = true;
                }

                // The crossfade below skips the variants while the ending fades them out.
                if (victory || defeat)
                {
                    foreach (AudioSource source in musicVariants)
                    {
                        // With endingFadeoutTime 1 and musicVolume 1, each variant goes from full
                        // to silent in one second.
                        source.volume -= Time.unscaledDeltaTime / endingFadeoutTime * musicVolume;
                    }
                }

                // Raises the active variant and lowers every other at the same rate, clamped to
                // 0..musicVolume; with variantIntroTime 0.5, a full crossfade takes half a second.
                if(currentVariant >= 0 && currentVariant < musicVariants.Length && !victory && !defeat)
                {
                    for(int i = 0; i < musicVariants.Length; i++)
                    {
                        musicVariants[i].volume = Mathf.Clamp(musicVariants[i].volume + (i == currentVariant ? 1 : -1) * Time.unscaledDeltaTime / variantIntroTime * musicVolume, 0, musicVolume);
                    }
                }
            }
            else if(musicVolumeTime > 0)
            {
                // The fade rate is 1/musicVolumeTime per second whatever musicVolume is; for
                // example, 2 gives 0.5 per second. A time of zero or less silences everything at
                // once in the branch below.
                foreach (AudioSource source in musicVariants)
                {
                    source.volume -= Time.unscaledDeltaTime / musicVolumeTime;
                }
                preGame.volume -= Time.unscaledDeltaTime / musicVolumeTime;
                intro.volume -= Time.unscaledDeltaTime / musicVolumeTime;
                interlude.volume -= Time.unscaledDeltaTime / musicVolumeTime;
            }
            else
            {
                foreach (AudioSource source in musicVariants)
                {
                    source.volume = 0;
                }
                preGame.volume = 0;
                intro.volume = 0;
                interlude.volume = 0;
            }

            // The cutscene source moves toward 1 or 0 according to cutsceneVolumeTarget over
            // cutsceneVolumeTime seconds, and jumps there when that time is zero or less.
            if(cutsceneMusic != null)
            {
                if(cutsceneVolumeTarget)
                {
                    if(cutsceneVolumeTime > 0)
                    {
                        cutsceneMusic.volume += Time.unscaledDeltaTime / cutsceneVolumeTime;
                    }
                    else
                    {
                        cutsceneMusic.volume = 1;
                    }
                }
                else
                {
                    if(cutsceneVolumeTime > 0)
                    {
                        cutsceneMusic.volume -= Time.unscaledDeltaTime / cutsceneVolumeTime;
                    }
                    else
                    {
                        cutsceneMusic.volume = 0;
                    }
                }
            }

            gameStarts = false;
            interludeStarts = false;
        }

        /// <summary>
        /// Restarts from the beginning only the sources that are playing; stopped ones stay
        /// stopped.
        /// </summary>
        public void RestartIngameMusic()
        {
            for(int i = 0; i < musicVariants.Length; i++)
            {
                if(musicVariants[i].isPlaying)
                {
                    musicVariants[i].Stop();
                    musicVariants[i].Play();
                }
            }

            if(preGame.isPlaying)
            {
                preGame.Stop();
                preGame.Play();
            }

            if(intro.isPlaying)
            {
                intro.Stop();
                intro.Play();
            }

            if(interlude.isPlaying)
            {
                interlude.Stop();
                interlude.Play();
            }
        }

        public void StartGame()
        {
            gameStarts = true;
        }

        public void StartInterlude()
        {
            interludeStarts = true;
        }
    }
}
