/*
 * Generates a click track on the audio thread. OnAudioFilterRead writes amp into every channel of
 * one frame every interval seconds and zero into all other frames, replacing whatever the
 * AudioSource produced.
 */
using UnityEngine;

namespace Brimerel
{
    [RequireComponent(typeof(AudioSource))]
    public class Clicker : MonoBehaviour
    {
        public float interval = 5.0f;
        public float decay = 0.0f;
        public float amp = 1.0f;

        private int sr;
        private int counter = 0;
        private float env = 0.0f;

        void Start()
        {
            sr = AudioSettings.outputSampleRate;
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnAudioFilterRead(float[] data, int channels)
        {
            // sr stays 0 until Start runs; until then the buffer is left untouched.
            if (sr == 0)
                return;

            // Frames per click: interval 5 at 48000 Hz gives 240000. A limit of 0 or 1 puts a
            // click on every frame.
            int limit = (int)(interval * sr);

            // The data is interleaved, so i advances one whole frame of channels at a time.
            for (int i = 0; i < data.Length; i += channels)
            {
                env = counter == 0 ? amp : 0.0f;

                // counter persists between callbacks, so the spacing carries across buffer
                // boundaries.
                counter++; if (counter >= limit)
                    counter = 0;

                // assign to all channels
                for (int j = 0; j < channels; ++j)
                    data[i + j] = env;

                env = env * decay + 1e-9f;
            }
        }
    }
}
