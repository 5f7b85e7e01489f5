using System;
using System.Collections.Generic;
using Brimerel;
using Brimerel.AiScripts;
using Brimerel.BaseScripts;
using Brimerel.GenerationScripts;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Player
{
    // The game's shared prefabs and assets (what the project's prefab files hold): the level manager
    // and the network manager, the field, spawn, arrow, knight and castle prefabs, the default level
    // skin and the Settings object that links them. Art and sounds are blank placeholders; one
    // method per prefab, so other builders can add to them.
    public static partial class Scenes
    {
        public const string LoadingSceneName = "LoadingScene";
        public const string PlaySceneName = "Singelplayer_PlayScene";
        public const int FieldLayer = 8, StartLayer = 9, UILayer = 5;

        // The replacement colours the game's meshes carry (Settings and Base replace them).
        static readonly Color32 PlayerPlaceholder = new Color32(255, 0, 255, 255);
        static readonly Color32 ElementPlaceholder = new Color32(0, 255, 255, 255);
        // The castle's material, which the start highlight swaps.
        static Material castleMaterial;

        // ------ asset helpers ------

        static readonly Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();

        // An asset is made once a run, as the project's asset files load once: scenes built again
        // (restart, next level) share it.
        public static T Asset<T>(string key, Func<T> build) where T : UnityEngine.Object
        {
            UnityEngine.Object asset;
            // A skin outlives an engine reset, its prefabs do not.
            if (!assets.TryGetValue(key, out asset) || asset == null || asset is LevelSkin skin && skin.Background == null)
                assets[key] = asset = build();
            return (T)asset;
        }

        // A prefab asset: made outside every scene and never woken.
        public static GameObject Prefab(string name, params Type[] components)
        {
            return Engine.Prefab(Make(name, null, components));
        }

        public static Material Material(string name, string shader = "Standard")
        {
            return new Material(Shader.Find(shader)) { name = name };
        }

        // A small mesh whose vertices carry the given colours (the placeholders the code recolours).
        public static Mesh ColouredMesh(string name, params Color32[] colours)
        {
            var mesh = new Mesh { name = name };
            var vertices = new Vector3[colours.Length];
            for (int i = 0; i < vertices.Length; i++)
                vertices[i] = new Vector3(i % 2, i / 2, 0);
            mesh.vertices = vertices;
            mesh.colors32 = colours;
            return mesh;
        }

        public static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 4410, 1, 44100, false);
        }

        public static AudioSource Sound(GameObject go, string clip)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = Clip(clip);
            return source;
        }

        // A child model with a MeshRenderer and a MeshFilter of a coloured mesh.
        public static GameObject Model(string name, Transform parent, Material material, params Color32[] colours)
        {
            var go = Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().sharedMesh = ColouredMesh(name, colours.Length > 0 ? colours : new[] { new Color32(128, 128, 128, 255) });
            go.GetComponent<MeshRenderer>().sharedMaterial = material;
            return go;
        }

        static BoxCollider Box(GameObject go, Vector3 size)
        {
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        // Fills a private array of inspector link structs (type + prefab) by reflection, as the
        // inspector would.
        static void Links<TKey>(object target, string field, Dictionary<TKey, GameObject> links)
        {
            var info = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Type entry = info.FieldType.GetElementType();
            Array array = Array.CreateInstance(entry, links.Count);
            int i = 0;
            foreach (var pair in links)
            {
                object item = Activator.CreateInstance(entry);
                entry.GetField(entry.GetFields()[0].Name).SetValue(item, pair.Key);
                entry.GetField(entry.GetFields()[1].Name).SetValue(item, pair.Value);
                array.SetValue(item, i++);
            }
            info.SetValue(target, array);
        }

        // ------ level flow ------

        // The way into levels that LevelTest takes: LevelManager's own start for level assets
        // (resource paths such as Levels/World1/1-1); several are played as a list.
        public static void StartLevels(params string[] paths)
        {
            if (LevelManager.main == null)
                UnityEngine.Object.Instantiate(Asset("LevelManager", LevelManagerPrefab));
            var levels = Array.ConvertAll(paths, p => Resources.Load<Level>(p) ?? throw new ArgumentException("no level " + p));
            if (levels.Length == 1)
                LevelManager.main.startLevel(levels[0]);
            else
                LevelManager.main.startLevelList(levels);
        }

        // The LevelManager object the splash instantiates (DontDestroyOnLoad once awake).
        public static GameObject LevelManagerPrefab()
        {
            var go = Prefab("LevelManager", typeof(LevelManager));
            var manager = go.GetComponent<LevelManager>();
            manager.LoadingSceneName = LoadingSceneName;
            manager.NetworkManagerPrefab = Asset("NetworkManager", NetworkManagerPrefab);
            return go;
        }

        // The single-player host: its lobby player readies at once, then the play scene loads; the
        // loading scene is its offline scene, so StopHost goes back there.
        public static GameObject NetworkManagerPrefab()
        {
            var go = Prefab("SinglePlayerNetworkManager", typeof(SinglePlayerNetworkManager));
            var manager = go.GetComponent<SinglePlayerNetworkManager>();
            manager.lobbyPlayerPrefab = Prefab("SinglePlayerLobbyPlayer", typeof(SinglePlayerLobbyPlayer)).GetComponent<SinglePlayerLobbyPlayer>();
            manager.gamePlayerPrefab = Prefab("GamePlayer", typeof(NetworkIdentity));
            manager.playScene = PlaySceneName;
            manager.offlineScene = LoadingSceneName;
            manager.lobbyScene = "";
            manager.maxPlayers = 1;
            return go;
        }

        // The cloud fade every scene has (LoadingScreenAnimator): FadeIn/FadeOut triggers.
        public static LoadingScreenAnimator CloudFade(Transform canvas)
        {
            var go = Make("LoadingScreenClouds", canvas, typeof(Animator), typeof(LoadingScreenAnimator));
            var fade = go.GetComponent<LoadingScreenAnimator>();
            fade.cloudLeft = Add<Image>("CloudLeft", go.transform);
            fade.cloudRight = Add<Image>("CloudRight", go.transform);
            fade.cloudMaterial = Material("Clouds");
            fade.fadein = Sound(go, "CloudsFadeIn");
            fade.fadeout = Sound(go, "CloudsFadeOut");
            return fade;
        }

        // ------ field prefabs ------

        // A field: the tap target on layer "Field" (tag "Field"); its model is a child from the skin.
        public static GameObject FieldPrefab()
        {
            var go = Prefab("Field", typeof(Field));
            go.tag = "Field";
            go.layer = FieldLayer;
            Box(go, new Vector3(10, 0.2f, 10));
            var field = go.GetComponent<Field>();
            field.MatSelected = Material("FieldSelected");
            field.MatNotSelected = Material("FieldNotSelected");
            return go;
        }

        // A base's spawn point; its SpawnScript stays off until the castle is clicked.
        public static GameObject SpawnPrefab()
        {
            var go = Prefab("SpawnPoint", typeof(SpawnScript));
            go.tag = "SpawnPoint";
            var spawn = go.GetComponent<SpawnScript>();
            spawn.WAITTIME = 2f;
            spawn.enabled = false;
            return go;
        }

        // A path arrow (tag "Arrow": the camera's A key hides them); removing it plays
        // "WaypointDeactivate", whose end destroys the arrow.
        public static GameObject ArrowPrefab()
        {
            var go = Prefab("Arrow");
            go.tag = "Arrow";
            var waypoint = Make("Waypoint", go.transform, typeof(Animator), typeof(WaypointController));
            Model("ArrowModel", waypoint.transform, Material("Arrow"));
            waypoint.GetComponent<Animator>().AddEvent("WaypointDeactivate", 0.5f, "Destroy");
            return go;
        }

        public static GameObject StarPrefab()
        {
            var go = Prefab("CollectAbleStar", typeof(Animator), typeof(CollectAbleStar));
            Model("Star", go.transform, Material("Star"));
            go.GetComponent<CollectAbleStar>().audio = Sound(go, "StarCollect");
            go.GetComponent<Animator>().AddEvent("Collect", 1f, "Destroy");
            go.AddComponent<DestroyObject>();
            return go;
        }

        // ------ units ------

        // The knight: tag "Enemy", with its walking, fighting and buff parts. Death ends in
        // DestroyUnit, as the death clip's event does.
        public static GameObject KnightPrefab()
        {
            var go = Prefab("Knight", typeof(Animator), typeof(AudioSource), typeof(Unit), typeof(UnitAttack),
                typeof(UnitCollision), typeof(UnitBlockAndCurrentField), typeof(BuffManager));
            go.tag = "Enemy";
            var unit = UnitParts<Unit>(go, "Knight", new Color32(200, 200, 200, 255), 4f, 40, 8, "Die");
            var animator = go.GetComponent<Animator>();
            animator.AddEvent("Death", unit.dieAnimationTime, "DestroyUnit");
            return go;
        }

        // What the knight and the World 1 boss share: the coloured mesh (MESH), the audio source,
        // the shadow, speed, health and damage, and the hit, buff and death sounds.
        static T UnitParts<T>(GameObject go, string mesh, Color32 colour, float speed, int health, int damage, string die) where T : Unit
        {
            var renderer = Make(mesh + "Mesh", go.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = ColouredMesh(mesh, PlayerPlaceholder, ElementPlaceholder, colour);
            renderer.sharedMaterial = Material(mesh, "BrimeRel/VertexColor");
            var unit = go.GetComponent<T>();
            unit.ownMeshRenderer = renderer;
            unit.audiosource = go.GetComponent<AudioSource>();
            unit.shadow = Model("Shadow", go.transform, Material("Shadow"));
            unit.Speed = speed;
            unit.AttackSpeed = 1f;
            unit.Health = unit.MaxHealth = health;
            unit.Damage = damage;
            unit.HitSound = new[] { Clip("Hit") };
            unit.HitWaterSound = new[] { Clip("HitWater") };
            unit.HitFireSound = new[] { Clip("HitFire") };
            unit.HitForestSound = new[] { Clip("HitForest") };
            unit.BuffWaterSound = new[] { Clip("BuffWater") };
            unit.BuffFireSound = new[] { Clip("BuffFire") };
            unit.BuffForestSound = new[] { Clip("BuffForest") };
            unit.DieSound = new[] { Clip(die) };
            return unit;
        }

        // ------ bases ------

        // The castle: tag "Base", child "Castle", a turret whose parent is the base, health bars and
        // effects, and an AI that generation enables for computer players.
        public static GameObject CastlePrefab()
        {
            var go = Prefab("KnightBase", typeof(Base), typeof(AI));
            go.tag = "Base";
            go.GetComponent<AI>().enabled = false;
            AiPrefab(go.GetComponent<AI>());
            Box(go, new Vector3(8, 6, 8));
            var b = go.GetComponent<Base>();
            b.Health = b.MaxHealth = 100;
            b._ReplacementColor = PlayerPlaceholder;
            castleMaterial = Material("Castle", "BrimeRel/VertexColor");
            Model("Castle", go.transform, castleMaterial, PlayerPlaceholder, new Color32(90, 90, 90, 255));
            b.outline = Model("Outline", go.transform, Material("Outline"));
            b.outline.SetActive(false);
            b.indicator = Model("Indicator", go.transform, Material("Indicator")).GetComponent<MeshRenderer>();
            b.smokeEffect = Make("Smoke", go.transform, typeof(ParticleSystem));
            b.smokeEffect.SetActive(false);
            b.explosionEffect = EffectPrefab("CastleExplosion", 3f);
            b.healthbarPlayer = HealthBarPrefab("HealthBarPlayer");
            b.healthbarEnemy = HealthBarPrefab("HealthBarEnemy");
            Turret(go.transform);
            return go;
        }

        // The castle's lightning turret (TurretFindTarget picks the targets in range).
        public static GameObject Turret(Transform castle)
        {
            var go = Make("Turret", castle, typeof(AudioSource), typeof(Turret), typeof(TurretFindTarget));
            go.transform.localPosition = new Vector3(0, 8, 0);
            var turret = go.GetComponent<Turret>();
            turret.Damage = 4;
            turret.Attackspeed = 1f;
            turret.Projectile_Prefab = ProjectilePrefab();
            turret.HitPrefab = EffectPrefab("LightningHit", 1f);
            turret.CrytsalLoadingPrefab = EffectPrefab("CrystalLoading", 1f);
            go.GetComponent<AudioSource>().clip = Clip("Lightning");
            return go;
        }

        public static GameObject ProjectilePrefab()
        {
            var go = Prefab("Projectile", typeof(LineRenderer), typeof(Projectile));
            go.GetComponent<LineRenderer>().sharedMaterial = Material("Lightning");
            return go;
        }

        // A one-shot effect that removes itself after its time.
        public static GameObject EffectPrefab(string name, float seconds)
        {
            var go = Prefab(name, typeof(ParticleSystem), typeof(Despawn));
            go.GetComponent<Despawn>().TimeToDespawn = seconds;
            return go;
        }

        public static HealthBarNew HealthBarPrefab(string name)
        {
            var go = Prefab(name, typeof(RectTransform), typeof(Slider), typeof(HealthBarNew));
            var bar = go.GetComponent<HealthBarNew>();
            var fill = Add<Image>("Fill", go.transform);
            bar.colorize = new Graphic[] { fill };
            return bar;
        }

        // ------ skin and settings ------

        static LevelSkin.FieldObjectModel[] Models(string name, Material material, int count = 1)
        {
            var models = new LevelSkin.FieldObjectModel[count];
            for (int i = 0; i < count; i++)
            {
                var prefab = Prefab(name, typeof(MeshRenderer));
                prefab.GetComponent<MeshRenderer>().sharedMaterial = material;
                models[i] = new LevelSkin.FieldObjectModel { Weight = 1, NormalPrefab = prefab };
            }
            return models;
        }

        static GameObject[] Pieces(string name, int count = 1)
        {
            var list = new GameObject[count];
            for (int i = 0; i < count; i++)
                list[i] = Prefab(name);
            return list;
        }

        // The default level skin: one placeholder model per field kind (named after it, so the
        // dump shows each field's kind), dirt and bridge pieces, background and path materials.
        public static LevelSkin DefaultSkin()
        {
            var skin = new LevelSkin();
            skin.name = "DefaultSkin";
            var ground = Material("Ground", "BrimeRel/VCGradientBaseRange");
            var f = new LevelSkin.FieldObject
            {
                Base = Models("BaseGround", ground),
                Ground = Models("Ground", ground),
                Red = Models("Red", Material("Red")),
                Green = Models("Green", Material("Green")),
                Blue = Models("Blue", Material("Blue")),
                Mountain = Models("Mountain", Material("Mountain")),
                Wall = Models("Wall", Material("Wall")),
                Hole = Models("Hole", Material("Hole"))[0],
                Water = Models("WaterField", Material("Water"))[0],
            };
            // UnitBlockAndCurrentField finds mountains by the tag "Mountain" (a field's square around
            // the model) and blockers by "Block" (their box colliders: a big mountain's halves lie
            // flat, x turned by 90 degrees, so each box covers its field).
            f.Mountain[0].NormalPrefab.tag = "Mountain";
            var big = Models("Mountain2x1", Material("Mountain"));
            big[0].MountainPart1 = Prefab("Mountain2x1Part1");
            big[0].MountainPart2 = Prefab("Mountain2x1Part2");
            foreach (var part in new[] { big[0].MountainPart1, big[0].MountainPart2 })
            {
                part.tag = "Block";
                Box(part, new Vector3(10, 10, 1));
            }
            f.Mountain2x1 = big;
            skin.Field_Objects = f;
            skin.IceOverlays = new List<GameObject> { Prefab("IceOverlay") };
            skin.FieldColor0 = new Color(0.55f, 0.75f, 0.35f);
            skin.FieldColor1 = new Color(0.5f, 0.7f, 0.3f);
            skin.Dirt = Pieces("Dirt");
            skin.DirtInner = Pieces("DirtInner");
            skin.DirtOuter = Pieces("DirtOuter");
            skin.DirtLast = Pieces("DirtLast");
            skin.DirtInnerLast = Pieces("DirtInnerLast");
            skin.DirtOuterLast = Pieces("DirtOuterLast");
            skin.DirtFirst = Pieces("DirtFirst");
            skin.DirtInnerFirst = Pieces("DirtInnerFirst");
            skin.DirtOuterFirst = Pieces("DirtOuterFirst");
            skin.Background = Prefab("Background");
            skin.BackgroundColor = new Color(0.4f, 0.6f, 0.9f);
            skin.BackgroundColorTwo = new Color(0.8f, 0.9f, 1f);
            skin.WaterMaterial = Material("WaterSurface");
            skin.Bridge2Ends = new LevelSkin.Bridges
            {
                BridgesStartField = new List<GameObject> { Prefab("BridgeStart") },
                BridgesSpaceField = new List<GameObject> { Prefab("BridgeSpace") },
                BridgesEndField = new List<GameObject> { Prefab("BridgeEnd") },
                BridgesSoloField = new List<GameObject> { Prefab("BridgeSolo") },
            };
            skin.Bridge3Ends = Prefab("Bridge3Ends");
            skin.Bridge4Ends = Prefab("Bridge4Ends");
            skin.WaterParticles = Prefab("WaterParticles", typeof(ParticleSystem));
            skin.PathMaterial = Material("Path");
            return skin;
        }

        // The Settings object of the play scene: player and element colours, the default skin and
        // the unit, base and boss prefab links.
        public static Settings SettingsObject(Transform parent = null)
        {
            var settings = Add<Settings>("Settings", parent);
            settings.DefaultSkin = Asset("DefaultSkin", DefaultSkin);
            Set(settings, "PlayerColor", new Color[] { Color.blue, Color.red, Color.green, Color.yellow, new Color(0f, 1f, 1f), new Color(1f, 0f, 1f) });
            Set(settings, "PlayerTeamColor", new Color[] { new Color(0.2f, 0.4f, 1f), new Color(0.2f, 0.8f, 1f), new Color(0.4f, 0.2f, 1f) });
            Set(settings, "PlayerEnemyColor", new Color[] { new Color(1f, 0.2f, 0.2f), new Color(1f, 0.6f, 0.1f), new Color(0.8f, 0.1f, 0.5f) });
            settings.PlayerReplacementColor = PlayerPlaceholder;
            settings.ElementReplacmentColor = ElementPlaceholder;
            // None, Red, Green, Blue (indexed by Unit.UnitType).
            settings.ElementColor = new Color32[] { new Color32(200, 200, 200, 255), new Color32(230, 40, 30, 255), new Color32(40, 200, 40, 255), new Color32(40, 90, 230, 255) };
            settings.CollectAbleStarPrefab = Asset("Star", StarPrefab);
            settings.ManaPrefab = Asset("Mana", () => Prefab("Mana", typeof(RectTransform), typeof(Image)));
            settings.VertexColorMaterial = Material("VertexColor", "BrimeRel/VertexColor");
            settings.VertexColorBackgroundMaterial = Material("VertexColorBackground", "BrimeRel/VertexColor");
            var units = new Dictionary<Settings.UnitType, GameObject> { { Settings.UnitType.Knight, Asset("Knight", KnightPrefab) } };
            var bases = new Dictionary<Settings.BaseType, GameObject> { { Settings.BaseType.KnightBase, Asset("KnightBase", CastlePrefab) } };
            var bosses = new Dictionary<Settings.BossType, GameObject>();
            AddBosses(bosses);
            Links(settings, "UnitPrefabLinks", units);
            Links(settings, "BasePrefabLinks", bases);
            Links(settings, "BossPrefabLinks", bosses);
            return settings;
        }
    }
}
