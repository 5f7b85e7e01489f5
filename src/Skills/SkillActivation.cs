/*
 * Shows the ability buttons a level allows and fades the skill sounds. Awake hides every linked
 * button and indexes the buttons by SkillTypes. AktivateSkillButtons then shows the level's
 * skills, applies any cooldown the level sets and hands the buttons to the mana manager. SetAudio
 * only stores an element type, and each Update moves the magic and element sources toward their
 * target volumes or toward silence for that type.
 */
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.UI;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Brimerel.Skills
{
    public class SkillActivation : MonoBehaviour
    {

        public static SkillActivation main;

        public AudioSource magic;
        public AudioSource nature;
        public AudioSource fire;
        public AudioSource water;
        /// <summary>
        /// Set by SetAudio; it decides which sources Update fades in and which it fades out.
        /// </summary>
        AbilityScript.SkillElementType soundType;

        /// <summary>
        /// Each step is the target volume divided by volumeFadeTime per second, so any source takes
        /// volumeFadeTime seconds to go from silence to its target.
        /// </summary>
        public float volumeFadeTime = 0.5f;
        public float volumeMagic = 0.75f;
        public float volumeElement = 0.5f;

        /// <summary>
        /// Sized to one entry per SkillTypes value; each entry links a skill to its button object.
        /// </summary>
        [SerializeField]
        SkillToButton[] SkillToButtonLink = new SkillToButton[System.Enum.GetValues(typeof(SkillTypes)).Length];
        Dictionary<SkillTypes, GameObject> SkillsDictionary = new Dictionary<SkillTypes, GameObject>();

        /// <summary>
        /// Each AktivateSkillButtons call appends the buttons it shows to this list.
        /// </summary>
        public List<AbilityButton> activatedSkillsButtons = new List<AbilityButton>();

        /// <summary>
        /// Setup the singleton instance and laod skill dictionary
        /// </summary>
        private void Awake()
        {
            main = this;

            // lade alle Skill-Buttons
            foreach (SkillToButton x in SkillToButtonLink)
            {
                // All buttons start hidden, and only those named by the level are shown again. If
                // the link array lists a skill twice, Dictionary.Add throws an ArgumentException
                // in the next loop.
                x.Button.SetActive(false);
            }

            // lade das SkillDictionary
            foreach (SkillToButton x in SkillToButtonLink)
                SkillsDictionary.Add(x.Skill, x.Button);
        }

        private void Update()
        {
            // With the defaults, the magic source moves by deltaTime / (0.5 / 0.75) = 1.5 per
            // second, so it rises from 0 to 0.75 in 0.5 seconds. Unscaled time keeps the fade
            // running while Time.timeScale is 0, and Clamp holds each volume between 0 and its
            // target.
            switch (soundType)
            {
                case AbilityScript.SkillElementType.NONE:
                    magic.volume = Mathf.Clamp(magic.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeMagic)), 0f, volumeMagic);
                    nature.volume = Mathf.Clamp(nature.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    fire.volume = Mathf.Clamp(fire.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    water.volume = Mathf.Clamp(water.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    break;
                case AbilityScript.SkillElementType.NATURE:
                    magic.volume = Mathf.Clamp(magic.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeMagic)), 0f, volumeMagic);
                    nature.volume = Mathf.Clamp(nature.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    fire.volume = Mathf.Clamp(fire.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    water.volume = Mathf.Clamp(water.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    break;
                case AbilityScript.SkillElementType.FIRE:
                    magic.volume = Mathf.Clamp(magic.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeMagic)), 0f, volumeMagic);
                    nature.volume = Mathf.Clamp(nature.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    fire.volume = Mathf.Clamp(fire.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement) * 2;
                    water.volume = Mathf.Clamp(water.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    break;
                case AbilityScript.SkillElementType.WATER:
                    magic.volume = Mathf.Clamp(magic.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeMagic)), 0f, volumeMagic);
                    nature.volume = Mathf.Clamp(nature.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    fire.volume = Mathf.Clamp(fire.volume - Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement);
                    water.volume = Mathf.Clamp(water.volume + Time.unscaledDeltaTime / (volumeFadeTime / (volumeElement)), 0f, volumeElement) / 2;
                    break;
            }
        }

        /// <summary>
        /// Activates player-skills
        /// </summary>
        /// <param name="skills">skills from entered level</param>
        public void AktivateSkillButtons(SkillModel[] skills)
        {
            // activate buttons
            foreach (SkillModel s in skills)
            {
                // A skill type with no linked button throws a KeyNotFoundException here.
                SkillsDictionary[s.Type].SetActive(true);
                AbilityButton b = SkillsDictionary[s.Type].GetComponent<AbilityButton>();
                // A Duration of -1 keeps the cooldown already set on the button; any other value
                // replaces it.
                activatedSkillsButtons.Add(b);

                // level bautle set's cooldown
                if (s.Duration != -1)
                    b.cooldown = s.Duration;

            }
            // Called once, after all of this call's buttons have been collected.
            ManaManager.Main.InitialManaManager(activatedSkillsButtons);
        }

        /// <summary>
        /// Only stores the type; the volumes change over the following Update calls.
        /// </summary>
        public void SetAudio(AbilityScript.SkillElementType type)
        {
            soundType = type;
        }

        [Serializable]
        private struct SkillToButton
        {
            public SkillTypes Skill;
            public GameObject Button;
        }

        public enum SkillTypes
        {
            Thorn, Meteor, Blizzard
        }
    }
}
