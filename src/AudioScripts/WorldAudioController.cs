/*
 * Holds a single music source and restarts it from the beginning on request.
 */
using UnityEngine;

namespace Brimerel.AudioScripts
{
    public class WorldAudioController : Audio
    {
        public AudioSource music;

        public void RestartIngameMusic()
        {
            music.Stop();
            music.Play();
        }
    }
}
