using Brimerel;
using Brimerel.Skills;
using Brimerel.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Player
{
    // The play scene's abilities: completes the skill objects and ability buttons of the HUD's
    // CollectionUI (network prefabs, cooldowns, tags, element factors) and gives the unit prefabs
    // their burn effect.
    public static partial class Scenes
    {
        // Hook of the play scene: ui is the HUD's CollectionUI (under a canvas).
        public static void PlaySkills(CollectionUI ui)
        {
            foreach (var button in ui.AbilityButtons)
            {
                var skill = button.functionObject.GetComponent<AbilityScript>();
                Set(skill, "badDamageFactor", 0.5f);
                switch (skill)
                {
                    case MeteorAbility meteor:
                        meteor.MeteorPrefab = Asset("MeteorRock", () => NetworkPrefab("MeteorRock", meteor.TimeToHit + 1f));
                        meteor.FieldFirePrefab = Asset("FieldFire", () => NetworkPrefab("FieldFire", 0f));
                        meteor.Position = new Vector3(0, 40, 0);
                        CompleteButton(button, "MeteorButton", 30f, new Color(0.9f, 0.3f, 0.1f));
                        break;
                    case ThornSkill thorns:
                        thorns.ThornPrefab = Asset("ThornPatch", () => NetworkPrefab("ThornPatch", 0f, typeof(ThornScript), typeof(BoxCollider)));
                        thorns.ThornPrefab.GetComponent<BoxCollider>().size = new Vector3(10, 2, 10);
                        CompleteButton(button, "ThornsButton", 20f, new Color(0.3f, 0.8f, 0.2f));
                        break;
                    case BlizzardSkill blizzard:
                        Set(blizzard, "_BlizzardPrefab", Asset("BlizzardStorm", () => NetworkPrefab("BlizzardStorm", 0f, typeof(Blizzard))));
                        CompleteButton(button, "BlizzardButton", 25f, new Color(0.3f, 0.6f, 1f));
                        break;
                }
            }

            // The unit prefabs' burn effect (BuffManager.BurnEffect), on while a unit burns.
            var settings = Object.FindObjectOfType<Settings>();
            foreach (var link in (System.Array)Field(settings, "UnitPrefabLinks"))
            {
                var unit = ((GameObject)link.GetType().GetField("Prefab").GetValue(link)).GetComponent<Brimerel.UnitScripts.BuffManager>();
                if (unit.BurnEffect != null)
                    continue;
                var burn = Make("BurnEffect", unit.transform, typeof(ParticleSystem));
                burn.SetActive(false);
                unit.BurnEffect = burn;
            }
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }

        // A spawnable network prefab with a model child; it removes itself after lifetime (0: never).
        static GameObject NetworkPrefab(string name, float lifetime, params System.Type[] components)
        {
            var go = Prefab(name, typeof(NetworkIdentity));
            foreach (var c in components)
                go.AddComponent(c);
            Model(name + "Model", go.transform, Material(name));
            if (lifetime > 0)
                go.AddComponent<Despawn>().TimeToDespawn = lifetime;
            return go;
        }

        // The inspector values of an ability button: its tag (the tutorial finds it by tag), cooldown,
        // colour and the short flash that a cooldown cut plays.
        static void CompleteButton(AbilityButton b, string tag, float cooldown, Color color)
        {
            b.gameObject.tag = tag;
            b.cooldown = cooldown;
            b.color = color;
            b.colorObjects = new Graphic[] { b.bg, b.clock };
            b.smallActivationAnimation = Asset(tag + "Flash", () =>
            {
                var flash = Prefab(tag + "Flash", typeof(RectTransform), typeof(Image), typeof(Despawn));
                flash.GetComponent<Despawn>().TimeToDespawn = 0.5f;
                return flash.GetComponent<Image>();
            });
        }
    }
}
