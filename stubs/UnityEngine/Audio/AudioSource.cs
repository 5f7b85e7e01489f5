// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener, AudioSettings (nothing is heard;
// play state follows the loop's clock).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] m_Data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        // Placeholder clips for the start program: silent samples of the given length.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_Data = new float[lengthSamples * channels] };

        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data == null || m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            return true;
        }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 44100;

        // The audio clock is the loop's unscaled clock, so runs repeat.
        public static double dspTime => Time.unscaledTime;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public AudioMixerGroup outputAudioMixerGroup;

        // Playback: started at clock m_Start (may be in the future when scheduled) from clip
        // position m_Offset; m_End stops it at a clock time; one-shots last until m_OneShotEnd.
        // It is runtime state: a copy made by Instantiate starts stopped.
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_Start, m_End = double.PositiveInfinity, m_OneShotEnd;
        [NonSerialized] float m_Offset;

        static double Now => AudioSettings.dspTime;

        // Kept between 0 and 1, as Unity does.
        public float volume { get => m_Volume; set => m_Volume = Math.Min(Math.Max(value, 0f), 1f); }

        public AudioClip clip { get => m_Clip; set { if (value != m_Clip) { Stop(); m_Clip = value; } } }

        float Length => m_Clip != null ? m_Clip.length : 0f;

        float Position(double now)
        {
            if (!m_Playing) return m_Offset;
            float p = m_Offset + (float)(Math.Max(0.0, now - m_Start) * Math.Abs(pitch));
            if (Length <= 0f) return 0f;
            return loop ? p % Length : Math.Min(p, Length);
        }

        bool Finished(double now)
        {
            if (now >= m_End) return true;
            if (loop || now < m_Start) return false;
            return m_Offset + (now - m_Start) * Math.Abs(pitch) >= Length;
        }

        // A source whose clip has run out, or whose component or GameObject was switched off,
        // stops, as Unity's does.
        void Settle(double now)
        {
            if (!isActiveAndEnabled && (m_Playing || m_OneShotEnd > 0))
            {
                m_Playing = false;
                m_Offset = 0f;
                m_End = double.PositiveInfinity;
                m_OneShotEnd = 0;
            }
            if (!m_Playing || now < m_Start || !Finished(now)) return;
            m_Playing = false;
            m_Offset = 0f;
            m_End = double.PositiveInfinity;
        }

        public bool isPlaying
        {
            get
            {
                double now = Now;
                Settle(now);
                return m_Playing && m_Clip != null || m_OneShotEnd > now;
            }
        }

        public float time
        {
            get
            {
                Settle(Now);
                return Position(Now);
            }
            set
            {
                double now = Now;
                Settle(now);
                m_Offset = Length > 0f ? Math.Min(Math.Max(value, 0f), Length) : 0f;
                if (m_Playing && now >= m_Start) m_Start = now;
            }
        }

        public void Play() { PlayAt(Now); }

        // The delay counts samples at 44100 Hz.
        public void Play(ulong delay) { PlayAt(Now + delay / 44100.0); }

        public void PlayScheduled(double time) { PlayAt(Math.Max(time, Now)); }

        // A playing or finished source starts again, a stopped one starts from the time set on it.
        void PlayAt(double start)
        {
            if (m_Clip == null) return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            Settle(Now);
            if (m_Playing) m_Offset = 0f;
            m_Playing = true;
            m_Start = start;
            m_End = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time) { Settle(Now); m_End = time; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Settle(Now);
            m_OneShotEnd = Math.Max(m_OneShotEnd, Now + clip.length / Math.Max(Math.Abs(pitch), 1e-6f));
        }

        public void Stop()
        {
            m_Playing = false;
            m_Offset = 0f;
            m_End = double.PositiveInfinity;
            m_OneShotEnd = 0;
        }
    }
}
