/*
 * Plays short sound effects by category from pools of AudioSources, picking a random source from
 * the chosen pool each time so repeated effects vary. The first instance to run Start becomes the
 * static main and survives scene loads. Any later instance removes its own component.
 */
using com.rfilkov.visualizer;
using UnityEngine;

namespace Brimerel.AudioScripts
{
    public class ownSfxAudioController : MonoBehaviour
    {
        public static ownSfxAudioController main;

        [System.Serializable]
        public enum SfxSoundTypes { Button, WrongInteraction, CreatePath, RemovePath, CooldownFinished, Slider, CastleAnimation }

        //buttons
        [SerializeField] AudioSource[] buttonClickSounds;
        [SerializeField] AudioSource[] sliderSounds;
        [SerializeField] AudioSource[] wrongSounds;

        //edit phase
        [SerializeField] AudioSource[] createPathSounds;
        [SerializeField] AudioSource[] removePathSounds;
        public AudioSource castleAnimationSound;

        [SerializeField] AudioSource[] cooldownFinishSounds;

        // Start is called before the first frame update
        void Start()
        {
            // Destroy(this) removes only this component, and the game object and its other
            // components stay.
            if (main != null && main != this)
                Destroy(this);
            else
            {
                main = this;
                DontDestroyOnLoad(gameObject);
            }
        }

       
        /// <summary>
        /// Random.Range with integers excludes the upper bound, so a pool of three picks index 0, 1
        /// or 2, and an empty pool throws an index error. CastleAnimation uses a single source
        /// rather than a pool.
        /// </summary>
        public void PlaySound(SfxSoundTypes soundType)
        {
            switch (soundType)
            {
                case SfxSoundTypes.Button:
                    buttonClickSounds[Random.Range(0, buttonClickSounds.Length)].Play();
                    break;
                case SfxSoundTypes.Slider:
                    sliderSounds[Random.Range(0, sliderSounds.Length)].Play();
                    break;
                case SfxSoundTypes.WrongInteraction:
                    wrongSounds[Random.Range(0, wrongSounds.Length)].Play();
                    break;
                case SfxSoundTypes.CreatePath:
                    createPathSounds[Random.Range(0, createPathSounds.Length)].Play();
                    break;
                case SfxSoundTypes.RemovePath:
                    removePathSounds[Random.Range(0, removePathSounds.Length)].Play();
                    break;
                    
                case SfxSoundTypes.CooldownFinished:
                    cooldownFinishSounds[Random.Range(0, cooldownFinishSounds.Length)].Play();
                    break;       
                case SfxSoundTypes.CastleAnimation:
                    castleAnimationSound.Play();
                    break;

            }
        }
    }
}
