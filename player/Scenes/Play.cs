/*
 * Builds the single-player play scene in code. Play() makes the light, the Settings object, the
 * "Fields" and "Units" parents and the HUD canvas, then the game controller, and each later step
 * takes what earlier ones returned. PlayCanvas hands back the CanvasCollection and, through out
 * parameters, the WinScreen and LoadingScreen that GameController wires into SP_FieldGeneration;
 * the generation is then set back on the WinScreen as FeldScript. The ability buttons reach
 * SkillActivation through a private array filled by reflection, matched to skill types by
 * position.
 */
using System;
using Brimerel;
using Brimerel.CameraScripts;
using Brimerel.Database;
using Brimerel.Skills;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The single-player play scene ("Singelplayer_PlayScene"): SP_FieldGeneration builds the level
    // that SinglePlayerNetworkManager holds. One method per part, so other builders can add to them.
    public static partial class Scenes
    {
        static void Play()
        {
            // Material returns a new material on each call and is not cached through Asset, so
            // each build of the scene gets its own skybox material.
            RenderSettings.skybox = Material("Skybox", "BrimeRel/Skybox");
            Make("Directional Light", null, typeof(Light));
            // Made first because building it fills the asset cache with the KnightBase prefab,
            // which sets castleMaterial before StartGamePrefab reads it during PlayCanvas.
            var settings = SettingsObject();
            var fields = Make("Fields");
            var units = Make("Units");
            TimeOfDayObject();
            EventSystem();
            // The win and loading screens come back as out values because GameController needs
            // both and is built only after the canvas exists.
            var collection = PlayCanvas(out var win, out var loading);
            var canvas = collection.transform;
            ManaVisualsObject(canvas);
            // Tutorials receives the tutorial object PlayCanvas made, so the canvas must be built
            // before this call.
            Tutorials(collection.tutorial, settings);
            CloudFade(canvas);
            // Must follow PlayCanvas and the two parent objects, since GameController hands
            // fields, units, win and loading straight to the generation.
            win.FeldScript = GameController(fields, units, win, loading);
            PlaySkills(collection.collectionUI);
        }

        // The HUD canvas of a play scene: the GUI, the controls, the end screens, the loading screen,
        // the (closed) tutorial object the pause menu hides and shows, and the level's pause menu,
        // set on its CanvasCollection, with the save conflict window its cloud switch may open.
        static CanvasCollection PlayCanvas(out WinScreen win, out LoadingScreen loading)
        {
            var ui = UIObject();
            var canvas = Canvas("Canvas");
            // UILayer is 5.
            canvas.gameObject.layer = UILayer;
            var gui = HudGUI(canvas.transform);
            var controls = HudControls(canvas.transform, ui);
            win = WinScreenObject(canvas.transform);
            loading = LoadingScreenObject(canvas.transform);
            // The collection sits on the canvas object itself, so Play uses collection.transform
            // as the canvas parent.
            var collection = canvas.gameObject.AddComponent<CanvasCollection>();
            collection.collectionGUI = gui;
            collection.collectionUI = controls;
            collection.victoryScreen = win.victoryScreen;
            collection.defeatScreen = win.defeatScreen;
            collection.tutorial = Make("Tutorial", canvas.transform);
            // Starts closed; only the object is made here, with no content.
            collection.tutorial.SetActive(false);
            // Must come after collectionUI is set: PauseMenu hooks the menu button only when
            // collectionUI and its MenuButton are non-null, otherwise the button would open
            // nothing.
            PauseMenu(collection, canvas.transform);
            SavesConflictPanel(canvas.transform);
            // The GUI and controls are the objects listed for the end screens to turn off.
            win.disableObjects = new[] { gui.gameObject, controls.gameObject };
            return collection;
        }

        // The object that holds the player's input, the field generation and the path display; the
        // main camera is its child, so it moves the view.
        static SP_FieldGeneration GameController(GameObject fields, GameObject units, WinScreen win, LoadingScreen loading)
        {
            // Input, generation, path drawing and camera shake all live on one object, which also
            // becomes the camera's parent.
            var go = Make("GameController", null, typeof(PlayerController), typeof(SP_FieldGeneration),
                typeof(Brimerel.UI.Path), typeof(ShakeCameraScript));
            var generation = go.GetComponent<SP_FieldGeneration>();
            // Both arrow fields use the key "Arrow", so the second Asset call returns the object
            // the first one built and the player and computer arrows share a single prefab.
            generation.Gamefield = new Brimerel.GenerationScripts.FieldGeneration.GameField
            {
                Prefab_Field = Asset("Field", FieldPrefab),
                Prefab_Spawn = Asset("SpawnPoint", SpawnPrefab),
                Prefab_ARROW = Asset("Arrow", ArrowPrefab),
                Prefab_KI_ARROW = Asset("Arrow", ArrowPrefab),
            };
            generation.FieldParent = fields;
            generation.UnitParent = units;
            generation.WinScreenObject = win.gameObject;
            generation.LoadingScreen = loading;
            generation.audioControllerPref = Asset("LevelAudio", LevelAudioPrefab);
            generation.bossAudioControllerPref = Asset("BossAudio", BossAudioPrefab);
            // PathAndCamera reads the Path component added above, so it runs after the object
            // exists.
            var camera = PathAndCamera(go, generation);
            // With the camera 150 units behind the controller, a far plane of 1000 leaves room
            // past the field.
            camera.farClipPlane = 1000;
            // The CustomBlur that PathAndCamera added to the camera.
            win.pause = camera.GetComponent<CustomBlur>();
            DebugCamera(go, camera);
            return generation;
        }

        // The game controller's drawn path (pieces and materials) and the main camera under it, with its
        // blur and, on a child the zoom moves, its audio listener.
        static Camera PathAndCamera(GameObject go, Brimerel.GenerationScripts.FieldGeneration generation)
        {
            var path = go.GetComponent<Brimerel.UI.Path>();
            path.FieldGeneration = generation;
            // Each piece has its own cache key, and the lambda builds it only on a cache miss, so
            // the pieces are made once per run.
            path.pathStraight = Asset("PathStraight", () => PathPiece("PathStraight"));
            path.pathCurve = Asset("PathCurve", () => PathPiece("PathCurve"));
            path.pathTCross = Asset("PathTCross", () => PathPiece("PathTCross"));
            path.pathCross = Asset("PathCross", () => PathPiece("PathCross"));
            path.pathShort = Asset("PathShort", () => PathPiece("PathShort"));
            path.PathPreviewMaterial = Material("PathPreview");
            path.PathRemoveMaterial = Material("PathRemove");
            var camera = MainCamera();
            // worldPositionStays is false, so the local position set next is measured from the
            // controller: 150 units back along -z.
            camera.transform.SetParent(go.transform, false);
            camera.transform.localPosition = new Vector3(0, 0, -150);
            camera.orthographic = true;
            // An orthographic size of 30 shows 30 world units above and below the centre, a view
            // 60 units tall.
            camera.orthographicSize = 30;
            // The blur the pause menu and the end screens lay over the game.
            var blur = camera.gameObject.AddComponent<CustomBlur>();
            blur.blurMaterial = Material("Blur");
            // Off by default.
            blur.enabled = false;
            Make("AudioListener", camera.transform, typeof(AudioListener));
            return camera;
        }

        // A piece of the drawn path, faded in and out.
        static GameObject PathPiece(string name)
        {
            var go = Prefab(name, typeof(MeshRenderer), typeof(FadeInOut));
            // Each piece gets a material with its own name, and FadeInOut is handed that renderer.
            go.GetComponent<MeshRenderer>().sharedMaterial = Material(name);
            go.GetComponent<FadeInOut>().MeshRenderer = go.GetComponent<MeshRenderer>();
            return go;
        }

        static TimeOfDay TimeOfDayObject()
        {
            var time = Add<TimeOfDay>("TimeOfDay");
            // An empty gradient and a bare Sun light, with no colours set.
            time.gradient = new Gradient();
            time.sun = Add<Light>("Sun", time.transform);
            return time;
        }

        // The "UI" object: the database log, the skill buttons' activation and the mana.
        static GameObject UIObject()
        {
            var go = Make("UI");
            // The MySql component is configured by MenuDatabaseSettings.
            MenuDatabaseSettings(go.AddComponent<MySql>());
            return go;
        }

        // The HUD: health bars, path preview, damage flash and the level name.
        static CollectionGUI HudGUI(Transform canvas)
        {
            var gui = Add<CollectionGUI>("GUI", canvas);
            gui.lifebarPlayer = Make("LifebarPlayer", gui.transform, typeof(RectTransform));
            gui.lifebarEnemy = Make("LifebarEnemy", gui.transform, typeof(RectTransform));
            gui.lifebarBoss = Make("LifebarBoss", gui.transform, typeof(RectTransform));
            // Made with no parent, so it sits in the world rather than on the canvas; the GUI
            // keeps only a reference to it.
            var showPath = Make("ShowPath", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(ShowPath));
            showPath.GetComponent<MeshRenderer>().sharedMaterial = Material("ShowPath");
            gui.showPath = showPath.GetComponent<ShowPath>();
            gui.onDamage = Make("DamageIndicator", gui.transform, typeof(Image), typeof(Animator), typeof(DamageIndicator)).GetComponent<DamageIndicator>();
            var levelName = Make("LevelName", gui.transform, typeof(Animator));
            gui.LevelName = levelName.GetComponent<Animator>();
            gui.LevelNameText = Text("Text", levelName.transform);
            // Hidden until the level name is shown.
            levelName.SetActive(false);
            return gui;
        }

        // The controls: speed and menu buttons and one ability button per skill (off until the
        // level offers the skill), with their skill objects and SkillActivation on "UI".
        static CollectionUI HudControls(Transform canvas, GameObject ui)
        {
            var controls = Add<CollectionUI>("Controls", canvas);
            var speed = Make("SpeedButton", controls.transform, typeof(Image), typeof(Button), typeof(Animator), typeof(SpeedButton));
            var speedButton = speed.GetComponent<SpeedButton>();
            // Sound adds an AudioSource with a blank clip of 4410 samples at 44100 Hz, which is
            // 0.1 seconds of mono silence.
            Set(speedButton, "speedFast", Sound(speed, "SpeedFast"));
            Set(speedButton, "speedNormal", Sound(speed, "SpeedNormal"));
            speed.GetComponent<Button>().onClick.AddPersistentListener(speedButton.ToggleSpeed);
            controls.speedButton = speedButton;
            // Made with no action; PauseMenu later adds OpenPauseMenu to this button's click.
            controls.MenuButton = Button("MenuButton", controls.transform, null, "Menu").gameObject;
            // SkillActivation goes on the "UI" object, not on the controls.
            var activation = ui.AddComponent<SkillActivation>();
            activation.magic = Sound(ui, "SpellMagic");
            activation.nature = Sound(ui, "SpellNature");
            activation.fire = Sound(ui, "SpellFire");
            activation.water = Sound(ui, "SpellWater");
            // ThornSkill sits on the "Skills" object itself, while Meteor and Blizzard each get a
            // child object.
            var skills = Make("Skills");
            var thorn = AbilityButton(controls.transform, skills.AddComponent<ThornSkill>(), "Thorn", AbilityScript.SkillElementType.NATURE);
            var meteor = AbilityButton(controls.transform, Make("Meteor", skills.transform, typeof(MeteorAbility)).GetComponent<MeteorAbility>(), "Meteor", AbilityScript.SkillElementType.FIRE);
            var blizzard = AbilityButton(controls.transform, Make("Blizzard", skills.transform, typeof(BlizzardSkill)).GetComponent<BlizzardSkill>(), "Blizzard", AbilityScript.SkillElementType.WATER);
            // Kept in the same order as the arguments to SkillLinks, which maps each position to a
            // skill type.
            controls.AbilityButtons = new[] { thorn, meteor, blizzard };
            SkillLinks(activation, thorn, meteor, blizzard);
            return controls;
        }

        /// <summary>
        /// Builds the private SkillToButtonLink array by reflection: it creates one link struct per
        /// button, sets its Skill and Button fields, and then assigns the whole array, replacing
        /// any earlier links. If the field or struct names do not match, GetField returns null and
        /// the call throws.
        /// </summary>
        static void SkillLinks(SkillActivation activation, params AbilityButton[] buttons)
        {
            var info = typeof(SkillActivation).GetField("SkillToButtonLink", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Type entry = info.FieldType.GetElementType();
            Array links = Array.CreateInstance(entry, buttons.Length);
            for (int i = 0; i < buttons.Length; i++)
            {
                object link = Activator.CreateInstance(entry);
                // The index becomes the skill type: thorn is (SkillTypes)0, meteor is 1 and
                // blizzard is 2.
                entry.GetField("Skill").SetValue(link, (SkillActivation.SkillTypes)i);
                entry.GetField("Button").SetValue(link, buttons[i].gameObject);
                links.SetValue(link, i);
            }
            info.SetValue(activation, links);
        }

        static AbilityButton AbilityButton(Transform parent, AbilityScript skill, string name, AbilityScript.SkillElementType element)
        {
            // The skill's element is set from the caller, for example NATURE for the thorn.
            skill.Type = element;
            var go = Make(name + "Button", parent, typeof(Image), typeof(Button), typeof(Animator), typeof(AbilityButton));
            var button = go.GetComponent<AbilityButton>();
            button.functionObject = skill.gameObject;
            // The button names the method "aktivateSkill" by string and calls it on the skill's
            // object.
            button.functionName = "aktivateSkill";
            button.abilityName = name;
            button.bg = Add<DiamondImage>("Background", go.transform);
            button.clock = Add<DiamondImage>("Clock", go.transform);
            button.bgIcon = Add<Image>("BackgroundIcon", go.transform);
            button.icon = Add<Image>("Icon", go.transform);
            // An empty array rather than null, so the button has no extra graphics to colour.
            button.colorObjects = new Graphic[0];
            // The icon also serves as the small activation animation target.
            button.smallActivationAnimation = button.icon;
            go.GetComponent<Button>().onClick.AddPersistentListener(button.Pressed);
            // A back-reference, so the skill and its button each know the other.
            skill.button = button;
            return button;
        }

        // Where mana orbs appear; a tap on one frees its orbs (cooldowns shrink).
        static ManaVisuals ManaVisualsObject(Transform canvas)
        {
            var visuals = Add<ManaVisuals>("ManaVisuals", canvas);
            // Cached under "ManaElement", so repeated scene builds share one prefab.
            visuals.ManaElementPrefab = Asset("ManaElement", ManaElementPrefab);
            return visuals;
        }

        public static ManaElement ManaElementPrefab()
        {
            var prefab = Prefab("ManaElement", typeof(RectTransform), typeof(CanvasGroup), typeof(Animator), typeof(Image), typeof(Button), typeof(ManaElement));
            var element = prefab.GetComponent<ManaElement>();
            // The prefab's own Image is both the visible element and the button's graphic.
            element.manaElement = prefab.GetComponent<Image>();
            element.material = Material("Mana");
            element.materialW3 = Material("ManaWorld3");
            prefab.GetComponent<Button>().onClick.AddPersistentListener(element.FreeOrbs);
            return element;
        }

        // The end screens: victory (stars, time, next/restart/back) and defeat (restart/back/skip).
        static WinScreen WinScreenObject(Transform canvas)
        {
            var win = Add<WinScreen>("WinScreen", canvas);
            win.LevelRatingObject = Make("LevelRating", win.transform);
            var victory = Make("VictoryScreen", win.transform, typeof(Animator), typeof(VictoryScreen));
            var screen = victory.GetComponent<VictoryScreen>();
            screen.timeText = Text("Time", victory.transform);
            // The clip counts the shown time up to the level's time; here it stands at its end.
            screen.timeCounter = 1f;
            victory.GetComponent<Animator>().AddEvent("Skip", 0f, "TriggerStar", 3);
            win.victoryScreen = victory;
            // Model with no colours gets a mesh of one grey (128,128,128) vertex at the origin;
            // each star and shine also gets a new material.
            win.star1 = Model("Star1", victory.transform, Material("Star"));
            win.star1shine = Model("Star1Shine", victory.transform, Material("StarShine"));
            win.star2 = Model("Star2", victory.transform, Material("Star"));
            win.star2shine = Model("Star2Shine", victory.transform, Material("StarShine"));
            win.star3 = Model("Star3", victory.transform, Material("Star"));
            win.star3shine = Model("Star3Shine", victory.transform, Material("StarShine"));
            win.audioStar1 = Sound(Make("AudioStar1", victory.transform), "Star1");
            win.audioStar2 = Sound(Make("AudioStar2", victory.transform), "Star2");
            win.audioStar3 = Sound(Make("AudioStar3", victory.transform), "Star3");
            var buttons = Make("Buttons", victory.transform, typeof(RectTransform));
            Button("Next", buttons.transform, win.LevelNext, "Next");
            Button("Restart", buttons.transform, win.LevelRestart, "Restart");
            Button("Back", buttons.transform, win.LevelMenu, "Back");
            Button("Leaderboard", buttons.transform, win.OpenLeaderboard, "Leaderboard");
            SavesLeaderboardList(victory.transform);
            // Both end screens start hidden, and the defeat screen has no Animator, unlike the
            // victory screen.
            victory.SetActive(false);
            var defeat = Make("DefeatScreen", win.transform);
            Text("Title", defeat.transform, "Defeat");
            var defeatButtons = Make("Buttons", defeat.transform, typeof(RectTransform));
            Button("Restart", defeatButtons.transform, win.LevelRestart, "Restart");
            Button("Back", defeatButtons.transform, win.LevelMenu, "Back");
            win.skipButton = Button("Skip", defeatButtons.transform, win.SkipLevel, "Skip").gameObject;
            // The skip button starts hidden even inside the defeat screen.
            win.skipButton.SetActive(false);
            defeat.SetActive(false);
            win.defeatScreen = defeat;
            return win;
        }

        // The loading panel over the field while it is built, and the tap-to-start object.
        static LoadingScreen LoadingScreenObject(Transform canvas)
        {
            var loading = Add<LoadingScreen>("LoadingScreen", canvas);
            loading.LoadingScreenPanel = Make("Panel", loading.transform, typeof(RectTransform));
            // The bar is a child of the panel and its content a child of the bar, so hiding the
            // panel also hides the bar.
            loading.LoadingBar = Make("LoadingBar", loading.LoadingScreenPanel.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            loading.LoadingBarContent = Make("Content", loading.LoadingBar, typeof(RectTransform)).GetComponent<RectTransform>();
            // Cached, so StartGamePrefab runs only on the first build or after the prefab is gone.
            loading.StartGameObject = Asset("StartGame", StartGamePrefab);
            return loading;
        }

        // Highlights the player's castle after the intro; a tap on its trigger (layer "Start")
        // starts the match.
        public static GameObject StartGamePrefab()
        {
            var go = Prefab("StartGame", typeof(StartGameScript));
            var start = go.GetComponent<StartGameScript>();
            // castleMaterial is the static that CastlePrefab sets; Play builds Settings before the
            // canvas, so it is already assigned when this runs.
            start.MaterialToReplace = castleMaterial;
            start.HighlightingMaterial = Material("CastleHighlight", "BrimeRel/VertexColor");
            // The arrow panel is a separate prefab, not a child of the StartGame object.
            start.ArrowPanelRect = Prefab("ArrowPanel", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            var trigger = Make("ClickTrigger", go.transform);
            trigger.layer = StartLayer;
            // StartLayer is 9, and the trigger is a 10 by 10 by 10 box around the object's origin.
            Box(trigger, new Vector3(10, 10, 10));
            start.ClickTriggerGameObject = trigger;
            return go;
        }
    }
}
