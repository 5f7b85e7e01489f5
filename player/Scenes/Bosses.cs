using System.Collections.Generic;
using Brimerel;
using Brimerel.AiScripts;
using Brimerel.Bosses.World1;
using Brimerel.GenerationScripts;
using Brimerel.UnitScripts;
using UnityEngine;

namespace Player
{
    // The boss prefabs of the three worlds' boss levels (Settings.BossPrefabLinks) and the event
    // tables of their animation clips.
    public static partial class Scenes
    {
        public static void AddBosses(Dictionary<Settings.BossType, GameObject> bosses)
        {
            bosses[Settings.BossType.World1] = Asset("BossWorld1", Boss1Prefab);
        }

        static ParticleSystem Particles(string name, Transform parent)
        {
            return Make(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        // World 1: a giant knight (BossUnit) led by BossAI; it waits rooted until the castle click,
        // then walks its own paths; its death crumbles it and DeathFinished ends the fight.
        public static GameObject Boss1Prefab()
        {
            var go = Prefab("BossWorld1", typeof(Animator), typeof(AudioSource), typeof(BossUnit), typeof(BossAI), typeof(UnitAttack),
                typeof(UnitCollision), typeof(UnitBlockAndCurrentField), typeof(BuffManager));
            go.tag = "Enemy";
            var t = go.transform;
            var mesh = Make("BossMesh", t, typeof(SkinnedMeshRenderer));
            var renderer = mesh.GetComponent<SkinnedMeshRenderer>();
            renderer.sharedMesh = ColouredMesh("Boss1", PlayerPlaceholder, ElementPlaceholder, new Color32(160, 160, 160, 255));
            renderer.sharedMaterial = Material("Boss1", "BrimeRel/VertexColor");
            var boss = go.GetComponent<BossUnit>();
            boss.ownMeshRenderer = renderer;
            boss.audiosource = go.GetComponent<AudioSource>();
            boss.shadow = Model("Shadow", t, Material("Shadow"));
            boss.Speed = 2f;
            boss.AttackSpeed = 1f;
            boss.Health = boss.MaxHealth = 400;
            boss.Damage = 20;
            boss.HitSound = new[] { Clip("Hit") };
            boss.HitWaterSound = new[] { Clip("HitWater") };
            boss.HitFireSound = new[] { Clip("HitFire") };
            boss.HitForestSound = new[] { Clip("HitForest") };
            boss.BuffWaterSound = new[] { Clip("BuffWater") };
            boss.BuffFireSound = new[] { Clip("BuffFire") };
            boss.BuffForestSound = new[] { Clip("BuffForest") };
            boss.DieSound = new[] { Clip("BossDie") };
            boss.healthbarUnit = HealthBarPrefab("HealthBarBoss");
            boss.spawnSound = Sound(Make("SpawnSound", t), "BossSpawn");
            boss.deathSound = Sound(Make("DeathSound", t), "BossDeath");
            boss.AoESound = Sound(Make("AoESound", t), "BossAoE");
            boss.SingleHitSound = Sound(Make("SingleHitSound", t), "BossHit");
            boss.SpawnParticle = Make("SpawnParticle", t, typeof(ParticleSystem));
            boss.SpawnParticle.SetActive(false);
            boss.DeathParticle = Make("DeathParticle", t, typeof(ParticleSystem));
            boss.DeathParticle.SetActive(false);
            boss.LegLeftParticle = Particles("LegLeftParticle", t);
            boss.LegRightParticle = Particles("LegRightParticle", t);
            boss.HandParticle = Particles("HandParticle", t);
            boss.AoEEffect = EffectPrefab("BossAoE", 1f);
            boss.CrumbleGameObject = Make("Crumble", t);
            var crumble = Make("CrumbleMesh", boss.CrumbleGameObject.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            crumble.sharedMesh = ColouredMesh("Boss1Crumble", ElementPlaceholder, new Color32(160, 160, 160, 255));
            // StartCrumble looks its mesh up among active children: the crumble model stays active
            // (its clip keeps it unseen until the boss crumbles).
            go.GetComponent<BossAI>().CurrentPath = new List<Field>();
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
    }
}
