/*
 * On each press of the configured key, plays the part of the clip between starttime and endtime on
 * the required AudioSource, scheduled on the audio DSP clock.
 */
using UnityEngine;

namespace Brimerel
{
    [RequireComponent(typeof(AudioSource))]
    public class KeySampleTrigger : MonoBehaviour
    {
        public AudioClip clip;
        public string key;
        public float starttime;
        public float endtime;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(key))
            {
                AudioSource source = GetComponent<AudioSource>();
                double time = AudioSettings.dspTime;
                source.clip = clip;
                source.time = starttime;
                source.PlayScheduled(time);
                // The end is the start moment plus the segment length; e.g. starttime 1.5 and
                // endtime 4 stop playback 2.5 s after it starts.
                source.SetScheduledEndTime(time + (endtime - starttime));
            }
        }
    }
}
