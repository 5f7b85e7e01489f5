/*
 * A star on a field that is collected once any unit of player 0 stands on it. Collecting sets the
 * hidden-star flag in the statistics and then plays the Collect animation every frame. StartAudio
 * plays the sound at most once, and ResetAudio clears the gameplay audio snapshot flag.
 */
using UnityEngine;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using Brimerel.Utility;

namespace Brimerel.Singleplayer
{
    public class CollectAbleStar : MonoBehaviour
    {
        public Field myField;
        private bool despawn;
        private bool playing;
        public AudioSource audio;

        void Update()
        {
            if (!despawn)
            {
                if (myField.UnitsOnField.Count > 0)
                {
                    foreach (Unit item in myField.UnitsOnField)
                    {
                        // Several player-0 units on the field simply repeat the same flag setting.
                        if (item.Player == 0)
                        {
                            collectStar();
                        }
                    }
                }
            }
            else
            {
                // Play is called again on every frame once despawn is set.
                GetComponent<Animator>().Play("Collect");
            }
        }

        void collectStar()
        {
            Statistics.main.hiddenStar = true;
            despawn = true;
        }

        public void StartAudio()
        {
            // The playing flag is never cleared in this class, so the sound plays once per object.
            if (!playing)
            {
                audio.Play();
                playing = true;
            }
        }

        public void ResetAudio()
        {
            Audio.GameplaySnapshot = false;
        }
    }
}
