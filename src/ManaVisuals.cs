using Brimerel.Singleplayer;
using System.Collections.Generic;
using UnityEngine;
using SkillElementType = Brimerel.Skills.AbilityScript.SkillElementType;

namespace Brimerel
{
    /// <summary>
    /// Spawns the mana pick-ups on the HUD canvas and fades their orbs: an orb fades in after it
    /// spawns and out once its element's despawnTime has run out; the element goes when its first
    /// orb has faded out. Freed orbs cut every ability's cooldown at once.
    /// </summary>
    public class ManaVisuals : MonoBehaviour
    {
        public static ManaVisuals main;

        public class ManaOrb
        {
            public float fade;
        }

        public ManaElement ManaElementPrefab;
        public float FadeTime = 1f;
        public float ExplodeTime = 1f;

        private List<ManaElement> elements = new List<ManaElement>();

        void Awake()
        {
            main = this;
        }

        public void SpawnMana(Vector3 position, int amount)
        {
            ManaElement element = Instantiate<ManaElement>(ManaElementPrefab);
            element.transform.SetParent(transform, false);
            element.transform.position = position;
            for (int i = 0; i < amount; i++)
            {
                element.orbs.Add(new ManaOrb());
            }
            elements.Add(element);
        }

        void Update()
        {
            float step = Time.deltaTime / FadeTime;
            foreach (ManaElement element in elements.ToArray())
            {
                if (element == null)
                {
                    elements.Remove(element);
                    continue;
                }

                bool fadeOut = element.despawnTime <= 0;
                foreach (ManaOrb orb in element.orbs)
                {
                    orb.fade = Mathf.Clamp01(orb.fade + (fadeOut ? -step : step));
                }

                if (fadeOut && element.orbs[0].fade <= 0)
                {
                    elements.Remove(element);
                    Destroy(element.gameObject);
                }
            }
        }

        /// <summary>
        /// The orbs are used up, so a second free of the same element gives nothing. The element
        /// stays for its explosion and is then destroyed.
        /// </summary>
        public void FreeOrbs(ManaElement element, List<ManaOrb> orbs)
        {
            if (orbs.Count == 0)
                return;

            ManaManager.Main.AddMana(SkillElementType.NONE, orbs.Count);
            orbs.Clear();
            elements.Remove(element);
            Destroy(element.gameObject, ExplodeTime);
        }
    }
}
