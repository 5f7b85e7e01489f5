using System.Globalization;
using Brimerel;
using Brimerel.AudioScripts;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Player
{
    // The game's sound as its scenes and prefabs hold it: the mixer asset, the music controllers with
    // blank placeholder clips of set lengths, the UI sound effects. Hooks called from the scene builders.
    public static partial class Scenes
    {
        static AudioMixer mainMixer;
        static AudioMixerGroup musicGroup, soundGroup;
        static GameObject levelAudio, bossAudio, sfxAudio;

        // The mixer asset: groups Music and Sound under Master; exposed Master, Music, Sound and
        // MasterFade (dB, 0 = full); snapshots Default, Gameplay and Pause. One asset per run.
        public static AudioMixer Mixer()
        {
            if (mainMixer == null)
            {
                mainMixer = new AudioMixer("MainMixer");
                mainMixer.AddSnapshot("Default");
                mainMixer.AddSnapshot("Gameplay");
                mainMixer.AddSnapshot("Pause");
                foreach (string p in new[] { "Master", "Music", "Sound", "MasterFade" })
                    mainMixer.AddParameter(p, 0f);
                mainMixer.AddGroup("Master");
                musicGroup = mainMixer.AddGroup("Music");
                soundGroup = mainMixer.AddGroup("Sound");
            }
            return mainMixer;
        }

        // The mixer's state for Program.Dump.
        public static string DumpMixer()
        {
            if (mainMixer == null)
                return "";
            var s = "mixer";
            foreach (string p in new[] { "Master", "Music", "Sound", "MasterFade" })
            {
                float v;
                mainMixer.GetFloat(p, out v);
                s += " " + p + "=" + v.ToString("0.0", CultureInfo.InvariantCulture);
            }
            return s + " snapshot=" + (mainMixer.currentSnapshot != null ? mainMixer.currentSnapshot.name : "-") + "\n";
        }

        // A blank clip of the given length (1 kHz mono keeps it small).
        static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        }

        // A source with a blank clip, routed to the music or sound group.
        static AudioSource Source(string name, Transform parent, float seconds, bool music, bool loop = false, float volume = 1f, bool playOnAwake = false)
        {
            Mixer();
            var s = Add<AudioSource>(name, parent);
            s.clip = Clip(name, seconds);
            s.outputAudioMixerGroup = music ? musicGroup : soundGroup;
            s.loop = loop;
            s.volume = volume;
            if (playOnAwake)
                s.gameObject.AddComponent<PlayOnAwake>();
            return s;
        }

        static AudioSource[] Sources(string name, Transform parent, int count, float seconds, bool music, bool loop = false, float volume = 1f)
        {
            var a = new AudioSource[count];
            for (int i = 0; i < count; i++)
                a[i] = Source(name + i, parent, seconds, music, loop, volume);
            return a;
        }

        // Prefab for SP_FieldGeneration.audioControllerPref: the level music (intro loop, fanfare,
        // four variants, assault and push stems, ending songs) and the intensity events.
        public static GameObject LevelAudioPrefab()
        {
            if (levelAudio != null)
                return levelAudio;
            var go = Make("AudioController");
            var c = go.AddComponent<AudioController>();
            go.AddComponent<AudioEventController>();
            var t = go.transform;
            c.audioMixer = Mixer();
            c.introLoop = Source("IntroLoop", t, 16, true, true, 0, true);
            c.fanfare = Source("Fanfare", t, 4, true);
            c.musicVariants = Sources("Variant", t, 4, 32, true, true, 0);
            c.enemyAssaultIntro = Source("EnemyAssaultIntro", t, 6, true);
            c.enemyAssaultLoop = Source("EnemyAssaultLoop", t, 16, true, true);
            c.enemyPushIntro = Source("EnemyPushIntro", t, 6, true);
            c.enemyPushLoop = Source("EnemyPushLoop", t, 16, true, true);
            c.victorySong = Source("VictorySong", t, 12, true);
            c.defeatSong = Source("DefeatSong", t, 12, true);
            c.cutsceneMusic = Source("CutsceneMusic", t, 20, true, true, 0);
            return levelAudio = Engine.Prefab(go);
        }

        // Prefab for SP_FieldGeneration.bossAudioControllerPref: pre-game loop, intro, two variants,
        // the interlude at half health and the ending songs.
        public static GameObject BossAudioPrefab()
        {
            if (bossAudio != null)
                return bossAudio;
            var go = Make("BossAudioController");
            var c = go.AddComponent<BossAudioController>();
            var t = go.transform;
            c.audioMixer = Mixer();
            c.preGame = Source("PreGame", t, 16, true, true, 0);
            c.preGameFadeinTime = 2;
            c.preGameFadeoutTime = 2;
            c.intro = Source("Intro", t, 14, true);
            c.musicVariants = Sources("Variant", t, 2, 32, true, true, 0);
            c.interlude = Source("Interlude", t, 12, true);
            c.victorySong = Source("VictorySong", t, 12, true);
            c.defeatSong = Source("DefeatSong", t, 12, true);
            c.cutsceneMusic = Source("CutsceneMusic", t, 20, true, true, 0);
            return bossAudio = Engine.Prefab(go);
        }

        // The map's music: three variants that follow the camera (OverworldController.audioController).
        public static OverworldAudioController OverworldAudio()
        {
            var c = Add<OverworldAudioController>("OverworldAudio");
            c.audioMixer = Mixer();
            c.musicVariants = new AudioSource[3];
            for (int i = 0; i < 3; i++)
                c.musicVariants[i] = Source("Variant" + i, c.transform, 32, true, true, 0, true);
            return c;
        }

        // The menu's music (an Audio for the loading fades and the options).
        public static WorldAudioController MenuAudio()
        {
            var c = Add<WorldAudioController>("MenuAudio");
            c.audioMixer = Mixer();
            c.music = Source("Music", c.transform, 32, true, true, 1, true);
            return c;
        }

        // Prefab for OverworldController.SfxAudioControllerPrefab (and the first scene): the UI
        // sound effects, kept over scene loads.
        public static GameObject SfxAudioPrefab()
        {
            if (sfxAudio != null)
                return sfxAudio;
            var c = Add<ownSfxAudioController>("SfxAudioController");
            var t = c.transform;
            Set(c, "buttonClickSounds", Sources("ButtonClick", t, 2, 0.3f, false));
            Set(c, "sliderSounds", Sources("Slider", t, 1, 0.2f, false));
            Set(c, "wrongSounds", Sources("Wrong", t, 1, 0.5f, false));
            Set(c, "createPathSounds", Sources("CreatePath", t, 2, 0.4f, false));
            Set(c, "removePathSounds", Sources("RemovePath", t, 1, 0.4f, false));
            Set(c, "cooldownFinishSounds", Sources("CooldownFinished", t, 1, 0.5f, false));
            c.castleAnimationSound = Source("CastleAnimation", t, 2, false);
            return sfxAudio = Engine.Prefab(c.gameObject);
        }

        // A button's or slider's click sound (PlaySfxSoundScript wired as the inspector would).
        public static void ButtonSound(Selectable control)
        {
            var sfx = control.gameObject.AddComponent<PlaySfxSoundScript>();
            if (control is Button b)
                b.onClick.AddPersistentListener(sfx.playButtonSound);
            else if (control is Slider s)
                s.onValueChanged.AddPersistentListener(v => sfx.playSliderSound());
        }
    }

    // Stand-in for an AudioSource's "Play On Awake" box: the source plays when its object wakes.
    public class PlayOnAwake : MonoBehaviour
    {
        void Awake()
        {
            GetComponent<AudioSource>().Play();
        }
    }
}
