/*
 * Turns mana into ability cooldown reduction. InitialManaManager must be called with the ability
 * buttons first. It groups them by element and starts the spawn timer, and Update does nothing
 * until buttons exist and the field generator is running. Timed mana appears on screen through
 * ManaVisuals, unit mana trickles in from each unit of the local player, and AddMana subtracts any
 * mana from the matching buttons' cooldowns.
 */
using UnityEngine;
using Brimerel.Skills;
using SkillElementType = Brimerel.Skills.AbilityScript.SkillElementType;
using System.Collections.Generic;
using Brimerel.Utility;
using Brimerel.UI;
using Brimerel.UnitScripts;

namespace Brimerel.Singleplayer
{
    public class ManaManager : MonoBehaviour
    {
        private static ManaManager _Main;
        public GameObject ManaPrefab;

        /// <summary>
        /// Lazily finds an existing instance. If none exists, it creates one on a new object and
        /// takes the prefab from Settings.main, which must already be awake.
        /// </summary>
        public static ManaManager Main
        {
            get
            {
                if (_Main == null)
                {
                    _Main = FindObjectOfType<ManaManager>();
                    if (_Main == null)
                    {
                        _Main = new GameObject("ManaManager").AddComponent<ManaManager>();
                        _Main.ManaPrefab = Settings.main.ManaPrefab;
                    }
                }
                return _Main;
            }
        }

        /// <summary>
        /// Switches for the two mana sources.
        /// </summary>
        public bool UnitManaSystem;
        public bool NormalManaSystem = true;
        public float NormalManaSpawnMinTime = 20;
        public float NormalManaSpawnMaxTime = 30;

        /// <summary>
        /// Copied onto each button during initialization.
        /// </summary>
        public bool CooldownSystem = true;

        /// <summary>
        /// Starts at float.MaxValue so that no mana spawns before initialization sets a real delay.
        /// </summary>
        private float normalManaTimer = float.MaxValue;

        private Dictionary<SkillElementType, List<AbilityButton>> buttons = new Dictionary<SkillElementType, List<AbilityButton>>();

        public void InitialManaManager(List<AbilityButton> abilityList)
        {
            foreach (AbilityButton item in abilityList)
            {
                // Buttons are grouped by the element of the AbilityScript on their function
                // object, and several buttons can share one element.
                SkillElementType type = item.functionObject.GetComponent<AbilityScript>().Type;
                if (!buttons.ContainsKey(type))
                {
                    buttons.Add(type, new List<AbilityButton>() { item });
                }
                else
                {
                    buttons[type].Add(item);
                }
                item.CooldownSystem = CooldownSystem;
            }
            // The first delay is drawn between the min and max times, 20 to 30 seconds by default.
            normalManaTimer = Random.Range(NormalManaSpawnMinTime,NormalManaSpawnMaxTime);
        }

        void Update()
        {
            // Both systems wait until the field generator runs and at least one button is
            // registered.
            if (GenerationScripts.FieldGeneration.main.running && buttons.Count > 0)
            {
                if (NormalManaSystem)
                {
                    normalManaTimer -= Time.deltaTime;

                    if (normalManaTimer <= 0)
                    {
                        Rect manaRect = ManaVisuals.main.GetComponentInParent<Canvas>().pixelRect;
                        print("Mana rect: "+manaRect);
                        // The spawn point is the canvas position offset by up to a quarter of the
                        // canvas pixel size each way. A 1920-wide canvas allows up to 480 left or
                        // right.
                        ManaVisuals.main.SpawnMana(ManaVisuals.main.GetComponentInParent<Canvas>().transform.position+new Vector3((Random.Range(-0.25f,0.25f)*manaRect.width),(Random.Range(-0.25f,0.25f)*manaRect.height)), 5);
                        // A fresh random delay is drawn after each spawn.
                        normalManaTimer = Random.Range(NormalManaSpawnMinTime,NormalManaSpawnMaxTime);
                    }
                }

                if (UnitManaSystem)
                {
                    foreach (Unit u in Unit.UnitList)
                    {
                        if (u.Player == GenerationScripts.FieldGeneration.main.player && u.Type != Unit.UnitType.None)
                        {
                            // Unit types are cast straight to element types. Each unit lowers
                            // cooldowns by a tenth of the frame time, so three units at 60 fps
                            // give 0.005 per frame.
                            AddMana((SkillElementType)u.Type, (UnityEngine.Time.deltaTime / 10));
                        }
                    }
                }
            }
        }

        void SpawnMana(SkillElementType manaType, Vector3 pos)
        {
            Mana mana = Instantiate<GameObject>(ManaPrefab).AddComponent<Mana>();
            mana.SetElement(manaType);
            mana.transform.position = pos;
            mana.transform.SetParent(CollectionGUI.main.transform);
        }

        /// <summary>
        /// Subtracts the value from the current cooldown of every button of that element. An
        /// element with no registered buttons changes nothing.
        /// </summary>
        public void AddMana(SkillElementType manaType, float value)
        {
            if (manaType != SkillElementType.NONE)
            {
                if (buttons.ContainsKey(manaType))
                {
                    foreach (AbilityButton item in buttons[manaType])
                    {
                        item.currentCooldown -= value;
                    }
                }
            }
            else
            {
                // NONE acts as wild mana: every registered button drops by a fixed 5, whatever
                // value was passed.
                foreach (SkillElementType type in buttons.Keys)
                {
                    foreach (AbilityButton item in buttons[type])
                    {
                        item.currentCooldown -= 5;
                    }
                }
            }
        }
    }
}
