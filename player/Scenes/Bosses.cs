/*
 * Builds the three boss prefabs and stores each in the boss table under its world, passing Asset a
 * name and the builder method. Each builder creates a root with its components and adds child
 * models, colliders, effects and health bars through shared helpers. It then fills the boss
 * script's fields and registers animation events by clip name, time and handler name. Networked
 * parts of World 2 and 3 carry SpawnedPart so that a running server spawns them as they start, and
 * World 2's death prefab plays its clip through EntryClip.
 */
using System.Collections.Generic;
using Brimerel;
using Brimerel.AiScripts;
using Brimerel.Bosses.World1;
using Brimerel.Bosses.World2;
using Brimerel.Bosses.World3;
using Brimerel.Enumerations;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;
using UnityEngine.Networking;

namespace Player
{
    // The boss prefabs of the three worlds' boss levels (Settings.BossPrefabLinks) and the event
    // tables of their animation clips.
    public static partial class Scenes
    {
        public static void AddBosses(Dictionary<Settings.BossType, GameObject> bosses)
        {
            // Each entry pairs a name with a builder method rather than an already built object.
            bosses[Settings.BossType.World1] = Asset("BossWorld1", Boss1Prefab);
            bosses[Settings.BossType.World2] = Asset("BossWorld2", Boss2Prefab);
            bosses[Settings.BossType.World3] = Asset("BossWorld3", Boss3Prefab);
        }

        static ParticleSystem Particles(string name, Transform parent)
        {
            return Make(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        // World 1: a giant knight (BossUnit) led by BossAI; it waits rooted until the castle click,
        // then walks its own paths; its death crumbles it and DeathFinished ends the fight.
        public static GameObject Boss1Prefab()
        {
            // All of World 1's logic sits on the root beside the Animator, so the clip events
            // added below reach these components.
            var go = Prefab("BossWorld1", typeof(Animator), typeof(AudioSource), typeof(BossUnit), typeof(BossAI), typeof(UnitAttack),
                typeof(UnitCollision), typeof(UnitBlockAndCurrentField), typeof(BuffManager));
            go.tag = "Enemy";
            var t = go.transform;
            // The shared unit setup gives the BossUnit its look and stats; its AttackSpeed is read
            // below to scale the Single clip's events.
            var boss = UnitParts<BossUnit>(go, "Boss1", new Color32(160, 160, 160, 255), 2f, 400, 20, "BossDie");
            boss.healthbarUnit = HealthBarPrefab("HealthBarBoss");
            boss.spawnSound = Sound(Make("SpawnSound", t), "BossSpawn");
            boss.deathSound = Sound(Make("DeathSound", t), "BossDeath");
            boss.AoESound = Sound(Make("AoESound", t), "BossAoE");
            boss.SingleHitSound = Sound(Make("SingleHitSound", t), "BossHit");
            boss.SpawnParticle = Make("SpawnParticle", t, typeof(ParticleSystem));
            // The spawn and death particle objects are created inactive.
            boss.SpawnParticle.SetActive(false);
            boss.DeathParticle = Make("DeathParticle", t, typeof(ParticleSystem));
            boss.DeathParticle.SetActive(false);
            boss.LegLeftParticle = Particles("LegLeftParticle", t);
            boss.LegRightParticle = Particles("LegRightParticle", t);
            boss.HandParticle = Particles("HandParticle", t);
            boss.AoEEffect = EffectPrefab("BossAoE", 1f);
            boss.CrumbleGameObject = Make("Crumble", t);
            // The crumble model is a skinned mesh under the Crumble child, coloured like the boss.
            var crumble = Make("CrumbleMesh", boss.CrumbleGameObject.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            crumble.sharedMesh = ColouredMesh("Boss1Crumble", ElementPlaceholder, new Color32(160, 160, 160, 255));
            // StartCrumble looks its mesh up among active children: the crumble model stays active
            // (its clip keeps it unseen until the boss crumbles).
            go.GetComponent<BossAI>().CurrentPath = new List<Field>();
            // Single's event times are divided by AttackSpeed: at AttackSpeed 2, SingleHit fires
            // at 0.2 and AttackFinished at 0.4. The other clips use fixed times in a set order,
            // for example AoE's left leg at 0.6, hit at 1, right leg at 1.2 and finish at 1.5. In
            // Death, DeathFinished at 3 comes after the crumble and despawn.
            var a = go.GetComponent<Animator>();
            a.AddEvent("TriggerSpawn", 0.2f, "ParticleSpawnStart");
            a.AddEvent("TriggerSpawn", 2f, "StartTheBoss");
            a.AddEvent("Single", 0.4f / boss.AttackSpeed, "SingleHit");
            a.AddEvent("Single", 0.8f / boss.AttackSpeed, "AttackFinished");
            a.AddEvent("AoE", 0.6f, "LegLeftParticleSpawn");
            a.AddEvent("AoE", 1f, "AoEHit");
            a.AddEvent("AoE", 1.2f, "LegRightParticleSpawn");
            a.AddEvent("AoE", 1.5f, "AttackFinished");
            a.AddEvent("Death", 0.2f, "ParticleDeathStart");
            a.AddEvent("Death", 1f, "StartCrumble");
            a.AddEvent("Death", 1.5f, "DespawnBossMesh");
            a.AddEvent("Death", 3f, "DeathFinished");
            return go;
        }

        // World 2: a snake (World2Boss) whose head (BossMovement, BossDamagePart) jumps between the
        // holes; each phase spawns knights around the hole it left (BossSpawnPart) and ends by
        // damage, time or spawned units. Its death flight ends in Boss2DeathAnimation, whose clip
        // shakes the body and calls Win.
        public static GameObject Boss2Prefab()
        {
            var go = Prefab("BossWorld2", typeof(World2Boss), typeof(BossSpawnPart), typeof(Snake));
            var t = go.transform;
            // The head is a networked part, so SpawnedPart spawns it when a server is running, and
            // it carries both movement and damage.
            var head = Make("Head", t, typeof(NetworkIdentity), typeof(SpawnedPart), typeof(BossMovement), typeof(BossDamagePart));
            Box(head, new Vector3(12, 6, 12));
            Model("HeadModel", head.transform, Material("Snake"));
            var segments = new Transform[4];
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = Model("Segment" + i, t, Material("Snake")).transform;
                // Segments sit 3 apart behind the head along -z, at -3, -6, -9 and -12, matching
                // SegmentSpacing.
                segments[i].localPosition = new Vector3(0, 0, -3 * (i + 1));
            }
            var snake = go.GetComponent<Snake>();
            snake.Head = head.transform;
            snake.Segments = segments;
            snake.SegmentSpacing = 3;
            var damage = head.GetComponent<BossDamagePart>();
            // The head's damage part starts at full health, 150.
            damage.Health = damage.MaxHealth = 150;
            damage.AttackableObject = head;
            damage.SnakeScript = snake;
            head.GetComponent<BossMovement>().Speed = 30;
            var boss = go.GetComponent<World2Boss>();
            boss.Head = head;
            boss.healthbarUnit = HealthBarPrefab("HealthBarBoss");
            boss.TravelTime = 2;
            boss.MinHoleJumps = 1;
            boss.MaxHoleJumps = 3;
            // Phase one carries the Health and Time flags with EndHealth 60 and EndTime 12. Phase
            // two carries Health and Units with EndHealth 60. They spawn 2 units per Intervall of
            // 2 and 1.5, capped at 6 and 8.
            boss.Phases = new[]
            {
                new World2Boss.Phase { Type = World2BossPhases.Health | World2BossPhases.Time, EndHealth = 60, EndTime = 12, MaxUnits = 6, UnitsPerIntervall = 2, Intervall = 2 },
                new World2Boss.Phase { Type = World2BossPhases.Health | World2BossPhases.Units, EndHealth = 60, MaxUnits = 8, UnitsPerIntervall = 2, Intervall = 1.5f },
            };
            boss.StartAnimationPath.Add(new World2Boss.AnimationPoint { TravelSpeed = -1, Point = new Vector3(0, 30, -150) });
            boss.SpawnHoleAnimation = EffectPrefab("SpawnHole", 30f);
            // These three members and DeathAnimationPrefab are set through Set by name, not
            // assigned directly.
            Set(boss, "BeforeDeathAnimationPosition", new Vector3(0, 40, -100));
            Set(boss, "DeathAnimationPosition", new Vector3(0, 40, -100));
            Set(boss, "DeathAnimationRotation", Quaternion.identity);
            // The death prefab uses EntryClip with state Death, so its Death clip plays on Start:
            // ActivateShake fires at 0.5 and Win at 3.
            var death = Prefab("Boss2DeathAnimation", typeof(Animator), typeof(Boss2DeathAnimation), typeof(EntryClip));
            var body = new Transform[3];
            for (int i = 0; i < body.Length; i++)
                body[i] = Model("Segment" + i, death.transform, Material("Snake")).transform;
            // The death body has its own three segment models, separate from the four of the live
            // snake.
            death.GetComponent<Boss2DeathAnimation>().Segments = body;
            death.GetComponent<Boss2DeathAnimation>().particleSystems = new[] { Particles("Dust", death.transform) };
            death.GetComponent<EntryClip>().state = "Death";
            var a = death.GetComponent<Animator>();
            a.AddEvent("Death", 0.5f, "ActivateShake");
            a.AddEvent("Death", 3f, "Win");
            Set(boss, "DeathAnimationPrefab", death);
            return go;
        }

        // A thrown object of World 3 with its explosion (Despawn) and a box to click or hit.
        static GameObject Throwable(string name, params System.Type[] components)
        {
            // Shared by the bombs and the rock. Each gets a network identity and SpawnedPart, a 3
            // by 3 by 3 box, and a model whose material has the same name.
            var go = Prefab(name, components);
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<SpawnedPart>();
            Box(go, new Vector3(3, 3, 3));
            Model(name + "Model", go.transform, Material(name));
            return go;
        }

        static GameObject Fog(string name, ElementType type)
        {
            // The fog's 10 by 2 by 10 box is also handed to ElementFog. Its Despawn is given 6 but
            // starts disabled.
            var go = Prefab(name, typeof(ElementFog), typeof(Despawn));
            go.GetComponent<ElementFog>().Collider = Box(go, new Vector3(10, 2, 10));
            go.GetComponent<ElementFog>().Type = type;
            go.GetComponent<Despawn>().TimeToDespawn = 6f;
            go.GetComponent<Despawn>().enabled = false;
            return go;
        }

        static GameObject ElementBomb(string name, ElementType type)
        {
            // The three elemental bombs differ only in name and Type; each holds explosion and fog
            // prefabs for all three elements.
            var go = Throwable(name, typeof(ElementalBomb));
            var bomb = go.GetComponent<ElementalBomb>();
            bomb.Type = type;
            bomb.TimeToDetonation = 5f;
            bomb.Radius = 1;
            bomb.FireExplosionGameObject = EffectPrefab("FireExplosion", 2f);
            bomb.WaterExplosionGameObject = EffectPrefab("WaterExplosion", 2f);
            bomb.NatureExplosionGameObject = EffectPrefab("NatureExplosion", 2f);
            bomb.FireFogGameObject = Fog("FireFog", ElementType.Fire);
            bomb.WaterFogGameObject = Fog("WaterFog", ElementType.Water);
            bomb.NatureFogGameObject = Fog("NatureFog", ElementType.Nature);
            return go;
        }

        // World 3: an alchemist (BossWorld3) first on its castle throwing bombs and elemental
        // bombs, then on the ground teleporting, summoning and striking, then a giant behind
        // crystals whose health is its own. Its model's clip events go through Boss3AnimationEvents.
        public static GameObject Boss3Prefab()
        {
            // The castle stage uses the root's own skinned mesh, a grey copy of the player
            // placeholder.
            var go = Prefab("BossWorld3", typeof(SkinnedMeshRenderer), typeof(BossWorld3), typeof(BossWorld3Spawn));
            var t = go.transform;
            var renderer = go.GetComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = ColouredMesh("Boss3Castle", PlayerPlaceholder, new Color32(90, 90, 90, 255));
            // castleMaterial is reused when already set; otherwise a new vertex-colour material is
            // made.
            renderer.sharedMaterial = castleMaterial ?? Material("Castle", "BrimeRel/VertexColor");
            var boss = go.GetComponent<BossWorld3>();
            boss.Player = 1;
            boss.Team = 1;
            Box(go, new Vector3(8, 6, 8));
            // The root gets one box, while CollisionColliders lists a separate child Collision box
            // of the same size.
            boss.CollisionColliders = new List<BoxCollider> { Box(Make("Collision", t), new Vector3(8, 6, 8)) };
            boss.healthbarUnit = HealthBarPrefab("HealthBarBoss");
            // Each of the three stages has a maximum health of 60.
            boss.MaxHealthStage1 = 60;
            boss.MaxHealthStage2 = 60;
            boss.MaxHealthStage3 = 60;
            boss.MaxUnitsStage1 = 6;
            boss.MaxUnitsStage2 = 6;
            boss.Stage1AttackColliderSize = new Vector3(10, 6, 10);
            boss.Stage2AttackColliderSize = new Vector3(6, 6, 6);
            boss.Stage1Explosion = EffectPrefab("CastleExplosion", 3f);
            boss.TeleportSmoke = EffectPrefab("TeleportSmoke", 2f);
            boss.SummonEffect = EffectPrefab("SummonEffect", 30f);
            boss.AttackMagicGameObject = EffectPrefab("AttackMagic", 2f);
            boss.Stage3FloatingCloud = Prefab("FloatingCloud", typeof(ParticleSystem));
            boss.Stage3AlchemistPosition = new Vector3(0, 0, 60);
            // Boss3AnimationEvents shares the child with the Animator because clip events go to
            // components on the animated object. It holds the boss it reports to.
            var model = Make("Alchemist", t, typeof(Animator), typeof(Boss3AnimationEvents));
            Model("AlchemistModel", model.transform, Material("Alchemist"));
            model.GetComponent<Boss3AnimationEvents>().BossScript = boss;
            boss.Boss3GameObject = model;
            boss.Boss3ArmGameObject = Make("Arm", model.transform);
            boss.Boss3ArmGameObject.transform.localPosition = new Vector3(1, 4, 0);
            // The boss gets the model's Animator, the same one that carries the clip events below.
            var a = boss.Animator = model.GetComponent<Animator>();
            a.AddEvent("Spellcast", 1f, "OnSpellcastAnimationEvent");
            a.AddEvent("Teleport", 1f, "OnTeleportAnimationEvent");
            a.AddEvent("Attack", 0.6f, "AttackAnimationEventHandler");
            boss.Spawn = go.GetComponent<BossWorld3Spawn>();
            boss.Spawn.UnitPrefab = Asset("Knight", KnightPrefab);
            // The plain bomb and the rock are built through Throwable, like the elemental bombs,
            // each with its own explosion effect.
            var bomb = Throwable("Bomb", typeof(Bomb));
            bomb.GetComponent<Bomb>().TimeToDetonation = 5f;
            bomb.GetComponent<Bomb>().Radius = 1;
            bomb.GetComponent<Bomb>().BombExplosionGameObject = EffectPrefab("BombExplosion", 2f);
            boss.BombGameObject = bomb;
            boss.FireBombGameObject = ElementBomb("FireBomb", ElementType.Fire);
            boss.WaterBombGameObject = ElementBomb("WaterBomb", ElementType.Water);
            boss.NatureBombGameObject = ElementBomb("NatureBomb", ElementType.Nature);
            var rock = Throwable("Rock", typeof(Rock));
            rock.GetComponent<Rock>().Radius = 1;
            rock.GetComponent<Rock>().RockExplosionGameObject = EffectPrefab("RockExplosion", 2f);
            boss.RockGameObject = rock;
            // Crystals are networked parts too, each with its own explosion effect and health bar.
            var crystal = Prefab("Crystal", typeof(NetworkIdentity), typeof(SpawnedPart), typeof(BossWorld3Crystal));
            Box(crystal, new Vector3(6, 6, 6));
            Model("CrystalModel", crystal.transform, Material("Crystal"));
            crystal.GetComponent<BossWorld3Crystal>().CrystalExplosionGameObject = EffectPrefab("CrystalExplosion", 2f);
            crystal.GetComponent<BossWorld3Crystal>().HealthbarCrystalGameObject = HealthBarPrefab("HealthBarCrystal");
            boss.CrystalGameObject = crystal;
            return go;
        }
    }

    // A networked part the code does not spawn itself (the snake head, World 3's bombs and
    // crystals; turret shots find their target by its network id): spawned on the server as it starts.
    public class SpawnedPart : MonoBehaviour
    {
        /// <summary>
        /// Spawns only while a network server is active; otherwise Start does nothing.
        /// NetworkServer.Spawn needs the NetworkIdentity that each such part carries.
        /// </summary>
        void Start()
        {
            if (NetworkServer.active)
                NetworkServer.Spawn(gameObject);
        }
    }

    // Stand-in for an Animator's default state: its clip (and the clip's events) plays when the
    // object starts.
    public class EntryClip : MonoBehaviour
    {
        /// <summary>
        /// Name of the Animator state to play, such as Death for World 2's death prefab.
        /// </summary>
        public string state;

        /// <summary>
        /// Animator.Play jumps straight to the named state, so the clip runs from the object's
        /// first frame and its events fire at their set times.
        /// </summary>
        void Start()
        {
            GetComponent<Animator>().Play(state);
        }
    }
}
