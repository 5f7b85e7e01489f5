/*
 * Keeps one of several music variants audible. Start sets the current variant to full volume and
 * the rest to silence, and Update moves each volume toward 1 or 0, so changing currentVariant
 * produces a crossfade.
 */
using UnityEngine;

namespace Brimerel.AudioScripts
{
    public class OverworldAudioController : Audio
    {
        public static OverworldAudioController main;

        public AudioSource[] musicVariants;

        public int currentVariant;
        public float variantTransitionTime = 5f;

        void Start()
        {
            main = this;

            GameplaySnapshot = false;
            PauseSnapshot = false;

            for(int i = 0; i < musicVariants.Length; i++)
            {
                musicVariants[i].volume = i == currentVariant ? 1 : 0;
            }
        }

        void Update()
        {
            for(int i = 0; i < musicVariants.Length; i++)
            {
                // Each volume moves by 1/variantTransitionTime per unscaled second, so with the
                // default 5 a full swap takes five seconds.
                musicVariants[i].volume += (i == currentVariant ? 1 : -1) * Time.unscaledDeltaTime / variantTransitionTime;
            }
        }
        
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
        }

        private float DbToPow(float db)
        {
            // Decibels to power ratio: 10 dB gives 10, and -10 dB gives 0.1.
            return Mathf.Pow(10, db / 10);
        }
        
        private float PowToDb(float pow)
        {
            // Max with Mathf.Epsilon keeps Log10 away from zero, so silence maps to a large
            // negative number rather than negative infinity.
            return 10 * Mathf.Log10(Mathf.Max(Mathf.Epsilon, pow));
        }

        public void UnderAttack()
        {
        }
    }
}
