/*
 * Sends impulse-response clips to a native audio plugin at start, giving each clip a consecutive
 * slot number beginning at index. For each clip it reads the interleaved samples and passes the
 * frame count, channel count, sample rate and name.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Brimerel
{
    public class ConvolutionReverbUploadIR : MonoBehaviour
    {
        public AudioClip[] impulse;
        public int index = 0;

        [DllImport("AudioPluginDemo")]
        private static extern bool ConvolutionReverb_UploadSample(int index, float[] data, int numsamples, int numchannels, int samplerate, [MarshalAs(UnmanagedType.LPStr)] string name);

        // Use this for initialization
        void Start()
        {
            int j = index;
            foreach (AudioClip clip in impulse)
            {
                // A null entry ends the upload, so any clips after it are not sent.
                if (clip == null)
                {
                    return;
                }

                // Sized for all channels interleaved; dividing by channels below gives back the
                // per-channel frame count.
                float[] samples = new float[clip.samples * clip.channels];
                clip.GetData(samples, 0);
                ConvolutionReverb_UploadSample(j, samples, samples.Length / clip.channels, clip.channels, clip.frequency, clip.name);
                // For example, index 2 with three clips uses slots 2, 3 and 4.
                j++;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
