// Stand-in for the Unity engine: UnityEngine.Audio mixer, snapshots and groups (values kept, nothing mixed).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        // Stand-in only, for the start program: the snapshot the mixer is in (the first one added, then
        // the last one transitioned to) and the time that transition was given.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public AudioMixer(string name) { this.name = name; }

        // Stand-in only, for the start program: declare the snapshots, groups and exposed
        // parameters that the mixer asset holds.
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            AudioMixerSnapshot s = new AudioMixerSnapshot(this, name);
            m_Snapshots.Add(s);
            if (currentSnapshot == null) currentSnapshot = s;
            return s;
        }

        public AudioMixerGroup AddGroup(string name) => new AudioMixerGroup(this, name);

        public void AddParameter(string name, float value) { m_Params[name] = value; }

        public AudioMixerSnapshot FindSnapshot(string name) => m_Snapshots.Find(s => s.name == name);

        // Only exposed parameters can be set or read; false for any other name.
        public bool SetFloat(string name, float value)
        {
            if (!m_Params.ContainsKey(name)) return false;
            m_Params[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Params.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.currentSnapshot = this;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
    }
}
