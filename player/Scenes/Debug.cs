/*
 * Builds the debug parts of three scenes: a hidden debug panel in the main menu, a debug camera
 * rig with a frame recorder and background effects in the play scene, and the audio demo scene
 * with its camera, sound sources and physics spawner. The menu panel and the main screen are
 * swapped by the Close and Debug buttons, so only one of them is visible at a time. DebugCamera
 * finishes by calling Effects with the same main camera, so the effects are only built as part of
 * the camera setup.
 */
using System;
using Brimerel;
using Brimerel.CameraScripts;
using Brimerel.EffectScripts;
using Brimerel.ParticleScripts;
using Brimerel.TestAndDebug;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The main menu's debug panel (quality, Reset All, Add All Levels) with the achievement debug buttons.
    public static partial class Scenes
    {
        static void DebugMenu(Transform menu, GameObject main, Transform buttons)
        {
            // The panel is built hidden (see below) and only the Debug button added to the main
            // screen's buttons opens it.
            var panel = Make("DebugMenu", menu, typeof(RectTransform));
            var debug = panel.AddComponent<DebugMenu>();
            debug.QualityDropdown = Make("Quality", panel.transform, typeof(RectTransform), typeof(Dropdown)).GetComponent<Dropdown>();
            debug.QualityDropdown.captionText = Text("Label", debug.QualityDropdown.transform);
            // The dropdown passes its selected index to ChangeQuality each time the selection
            // changes.
            debug.QualityDropdown.onValueChanged.AddPersistentListener(debug.ChangeQuality);
            // Adds the assets for worlds 1, 2 and 3 from Resources through MenuWorld. An asset
            // that is not found is added as null.
            for (int i = 1; i <= 3; i++)
                debug.Worlds.Add(MenuWorld(i));
            Button("ResetAll", panel.transform, debug.ResetAll, "Reset All");
            Button("AddAllLevels", panel.transform, debug.AddAllLevel, "Add All Levels");
            // The achievement component sits on the same panel object, so its two buttons act on
            // state kept with the panel.
            var achievements = panel.AddComponent<ResetAchievements>();
            Button("ResetAchievements", panel.transform, achievements.ResetAllAchievements, "Reset Achievements");
            Button("AddAllAchievements", panel.transform, achievements.AddAllAchievements, "Add All Achievements");
            // Close and the Debug button below are mirror images: each hides one of panel and main
            // and shows the other.
            Button("Close", panel.transform, () => { panel.SetActive(false); main.SetActive(true); }, "Close");
            panel.SetActive(false);
            Button("Debug", buttons, () => { panel.SetActive(true); main.SetActive(false); }, "Debug");
        }

        // The play scene's debug camera rig on the player's object, with its follow camera, and the
        // frame recorder on the main camera (on only when BRIMEREL_RENDER_FOLDER names a folder).
        static void DebugCamera(GameObject player, Camera main)
        {
            var follow = Prefab("FollowCamera", typeof(Camera), typeof(AudioListener));
            // Both the camera and the listener start disabled, so the follow camera neither
            // renders nor hears until the controller switches it on. This keeps it from competing
            // with the main camera.
            follow.GetComponent<Camera>().enabled = false;
            follow.GetComponent<AudioListener>().enabled = false;
            Set(player.AddComponent<CameraController>(), "followCamera", follow);
            var render = main.gameObject.AddComponent<RenderCamera>();
            // The ?? keeps the recorder's own default folder when the variable is unset.
            render.folder = Environment.GetEnvironmentVariable("BRIMEREL_RENDER_FOLDER") ?? render.folder;
            render.enabled = Environment.GetEnvironmentVariable("BRIMEREL_RENDER_FOLDER") != null;
            Effects(main);
        }

        // The play scene's background effects: a rock, a turning ring, billboards, the cloud layer on
        // the level's height map, a pulsing glow, a randomised light and particles on unscaled time.
        static void Effects(Camera main)
        {
            var background = Make("Background");
            // Every effect below is a child of this object, so all of them sit relative to (0,
            // -20, 40).
            background.transform.position = new Vector3(0, -20, 40);
            Add<BackgroundRock>("Rock", background.transform);
            Add<Rotate>("Ring", background.transform).speed = new Vector3(0, 30, 0);
            Make("Sign", background.transform).AddComponent<BillBoard>();
            var flag = Add<CustomBillboard>("Flag", background.transform);
            flag.continuousUpdate = true;
            flag.lockY = true;
            var clouds = Make("Clouds", background.transform, typeof(MeshRenderer));
            clouds.GetComponent<MeshRenderer>().sharedMaterial = Material("Clouds");
            clouds.AddComponent<SetCloudHightmap>();
            var glow = Make("Glow", background.transform, typeof(MeshRenderer));
            glow.GetComponent<MeshRenderer>().sharedMaterial = Material("Glow");
            glow.AddComponent<AnimateAlphaValue>();
            var light = Add<Light>("EffectLight", background.transform);
            var randomizer = light.gameObject.AddComponent<LightColorRandomizer>();
            randomizer.light = light;
            // The randomizer gets both the light it changes and the main camera.
            randomizer.camera = main;
            Make("Sparks", background.transform, typeof(ParticleSystem), typeof(ParticleSystemTime), typeof(UnscaledTimeParticle));
        }

        // "demos": the audio plug-in demo's scripts with a fly camera, a physics spawner and the back button.
        static void Demos()
        {
            var cam = MainCamera();
            cam.gameObject.AddComponent<AudioListener>();
            cam.gameObject.AddComponent<FlyCam>();
            cam.gameObject.AddComponent<DemoSelectorBackButton>();
            // 44100 * 4 samples at 44100 Hz in one channel makes a 4-second clip, shared by the
            // music source and the sampler.
            var clip = AudioClip.Create("Drums", 44100 * 4, 1, 44100, false);
            var music = Add<AudioSource>("Music");
            music.clip = clip;
            music.loop = true;
            // The looping music begins 1.5 seconds into the 4-second clip.
            music.gameObject.AddComponent<SetStartTime>().startTime = 1.5f;
            var sampler = Add<KeySampleTrigger>("Sampler");
            sampler.clip = clip;
            sampler.key = "space";
            // Pressing space plays the stretch from second 1 to second 2 of the same clip.
            sampler.starttime = 1f;
            sampler.endtime = 2f;
            Add<Clicker>("Clicker");
            Add<SilentAudioSource>("Silent");
            Add<ConvolutionReverbUploadIR>("Reverb");
            var spawner = Make("Spawner", null, typeof(SphereCollider));
            var physics = spawner.AddComponent<PhysicsSpawner>();
            physics.prototypes = new[] { Prefab("Ball", typeof(SphereCollider), typeof(MeshRenderer)) };
            physics.maxobjects = 50;
        }
    }
}
