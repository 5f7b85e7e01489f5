/*
 * Builds a world scene from code: it loads the world asset and sets up the sky, event system, time
 * of day and a LevelManager. It then lays out one marker per level in a row along x and chains
 * them, and places an angled orthographic camera rig. Next it builds the level panel UI, and last
 * it adds the OverworldController to the rig and hands it all these pieces. The controller comes
 * last because it takes references to the markers, panel, audio and canvas, and the panel's
 * buttons call its methods.
 */
using Brimerel;
using Brimerel.AudioScripts;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The world scenes "World1".."World3": the level map with a marker per level (five levels and the
    // boss level in a row), the level panel, the overworld music and what LevelManager needs.
    public static partial class Scenes
    {
        /// <summary>
        /// Distance in world units between neighbouring markers along x; it also sets the map's
        /// right border.
        /// </summary>
        public const float LevelSpacing = 40f;

        /// <summary>
        /// w is the world number; in worlds below 3 the boss unlocks world w + 1.
        /// </summary>
        static void World(int w)
        {
            WorldAsset world = MenuWorld(w);
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Gradient"));
            EventSystem();
            Add<TimeOfDay>("TimeOfDay");
            // A LevelManager as the scene holds one; it stays only when none came from the splash.
            UnityEngine.Object.Instantiate(LevelManagerPrefab()).name = "LevelManager";

            // The level markers start before the map controller, which reads their Meta and animator.
            var root = Make("Levels");
            var levels = new OverworldLevelButton[world.Levels.Count];
            for (int i = 0; i < levels.Length; i++)
                levels[i] = MenuLevelButton(world.Levels[i], i, root.transform);
            // Links each marker to the one after it, so the row forms a single chain; the last
            // marker keeps the empty nextLevels array it was created with.
            for (int i = 0; i + 1 < levels.Length; i++)
                levels[i].nextLevels = new[] { levels[i + 1] };
            // Only the first marker is the chain's start.
            levels[0].startLevel = true;
            var boss = levels[levels.Length - 1];
            // Half of the stars the other levels can give, rounded down: with six levels, 3 * 5 =
            // 15 and 15 / 2 = 7 crystals.
            boss.crystalCount = 3 * (levels.Length - 1) / 2;
            // The boss of world 3 unlocks no further world.
            if (w < 3)
            {
                boss.unlocksWorld = true;
                boss.world = MenuWorld(w + 1);
            }

            var rig = Make("CameraRig");
            var cam = MainCamera();
            cam.transform.SetParent(rig.transform, false);
            cam.orthographic = true;
            // Orthographic size is half the visible height, so 60 world units show from top to
            // bottom.
            cam.orthographicSize = 30;
            cam.transform.localRotation = Quaternion.Euler(30, 45, 0);
            // Rotating (0, 0, -200) by the camera's own rotation puts it 200 units back along its
            // viewing direction, so the rig's origin sits in the centre of the view and moving the
            // rig pans the map.
            cam.transform.localPosition = cam.transform.localRotation * new Vector3(0, 0, -200);
            cam.gameObject.AddComponent<AudioListener>();

            var audio = OverworldAudio();

            var ui = Canvas("UI");
            CloudFade(ui.transform);
            var panelObject = Make("LevelPanel", ui.transform, typeof(RectTransform), typeof(Animator));
            var panel = panelObject.AddComponent<LevelPanel>();
            panel.levelNameText = Text("LevelName", panelObject.transform);
            // The unlocked and locked parts are siblings under the panel; the stars, best time and
            // Play button live in the unlocked one.
            panel.unlockedPanel = Make("Unlocked", panelObject.transform, typeof(RectTransform));
            panel.star1 = Add<Animator>("Star1", panel.unlockedPanel.transform);
            panel.star2 = Add<Animator>("Star2", panel.unlockedPanel.transform);
            panel.star3 = Add<Animator>("Star3", panel.unlockedPanel.transform);
            panel.besttimeText = Text("BestTime", panel.unlockedPanel.transform);
            panel.lockedPanel = Make("Locked", panelObject.transform, typeof(RectTransform));
            panel.crystalsNeededText = Text("CrystalsNeeded", panel.lockedPanel.transform);
            // Only the unlocked part shows at first.
            panel.lockedPanel.SetActive(false);

            var map = rig.AddComponent<OverworldController>();
            map.WorldAsset = world;
            map.levels = levels;
            map.levelPanel = panel;
            map.sidePanel = panelObject.GetComponent<Animator>();
            map.audioController = audio;
            map.SfxAudioControllerPrefab = SfxAudioPrefab();
            // Two separate material instances of the same shader, so changing the highlighting one
            // leaves the normal one untouched.
            map.vertexColor = new Material(Shader.Find("VertexColor")) { name = "VertexColor" };
            map.vertexColorHighlighting = new Material(Shader.Find("VertexColor")) { name = "VertexColorHighlighting" };
            map.castleBuildSound = Source("CastleBuild", rig.transform, 2, false);
            map.uiCanvasScaler = ui.gameObject.AddComponent<CanvasScaler>();
            map.overviewOffsetFactor = 0.5f;
            map.minX = -30;
            // Right edge of the map: one spacing per marker plus 60, e.g. six levels give 40 * 6 +
            // 60 = 300.
            map.world1Border = LevelSpacing * levels.Length + 60;

            // Wired only after the controller exists, since the buttons call its methods.
            Button("Play", panel.unlockedPanel.transform, map.LoadSelectedLevel, "Play");
            panel.LeaderBoardButton = Button("Leaderboard", panel.unlockedPanel.transform, map.OpenLeaderboardOfSelectedLevel, "Leaderboard").gameObject;
            Button("Back", ui.transform, map.BackToMainMenu, "Back");
            SavesCrystalCount(ui.transform);
            SavesConflictPanel(ui.transform);
        }

        // A level marker: the level's name, three crystals for its stars and a lock; its animation
        // table ends transitions and unlocks with AnimationFinished and a spawn with SpawnCleanup.
        static OverworldLevelButton MenuLevelButton(Level level, int index, Transform parent)
        {
            var go = Make(level.Name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            // Markers sit in a row by index: index 2 lands at x = 80.
            go.transform.localPosition = new Vector3(index * LevelSpacing, 0, 0);
            go.GetComponent<BoxCollider>().size = new Vector3(12, 12, 12);
            var animator = go.AddComponent<Animator>();
            animator.AddEvent("Transition", 1f, "AnimationFinished");
            animator.AddEvent("Unlock", 1f, "AnimationFinished");
            animator.AddEvent("Spawn", 1f, "SpawnCleanup");
            animator.AddEvent("SpawnLocked", 1f, "SpawnCleanup");
            var button = go.AddComponent<OverworldLevelButton>();
            button.levelFile = level;
            button.levelName = Add<TextMesh>("Name", go.transform);
            button.crystals = Make("Crystals", go.transform);
            button.crystalsMesh = new Mesh { name = "Crystal" };
            var crystals = new VertexColor[3];
            for (int i = 0; i < 3; i++)
                crystals[i] = Make("Crystal" + (i + 1), button.crystals.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(VertexColor)).GetComponent<VertexColor>();
            button.crystals1 = crystals[0];
            button.crystals2 = crystals[1];
            button.crystals3 = crystals[2];
            button.lockPanel = Make("Lock", go.transform);
            // The lock starts hidden.
            button.lockPanel.SetActive(false);
            button.glowingObjects = new[] { Make("Glow", go.transform, typeof(MeshRenderer)) };
            button.tintObjects = new[] { go.GetComponent<MeshRenderer>() };
            button.outlineMesh = Make("Outline", go.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            // Empty by default; World replaces it for every marker but the last.
            button.nextLevels = new OverworldLevelButton[0];
            return button;
        }
    }
}
