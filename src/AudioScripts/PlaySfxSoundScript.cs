/*
 * UI callbacks that play a button or slider sound through the shared sound-effect controller, at
 * most once per delay seconds.
 */
using UnityEngine;

namespace Brimerel.AudioScripts
{
    public class PlaySfxSoundScript : MonoBehaviour
    {
        /// <summary>
        /// Both methods share this one timestamp, so a button sound also holds back a slider sound
        /// for delay seconds of unscaled time.
        /// </summary>
        private float time;
        public float delay = 0.2f;

        public void playButtonSound()
        {
            if (ownSfxAudioController.main != null)
                if(Time.unscaledTime >= time + delay)
                {
                    ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.Button);
                    time = Time.unscaledTime;
                }
        }
        public void playSliderSound()
        {
            if (ownSfxAudioController.main != null)
                if (Time.unscaledTime >= time + delay)
                {
                    ownSfxAudioController.main.PlaySound(ownSfxAudioController.SfxSoundTypes.Slider);
                    time = Time.unscaledTime;
                }
        }
    }
}
