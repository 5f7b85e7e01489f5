/*
 * UI element for a group of mana orbs. It picks its material by the current world and fades with
 * the first orb's fade value. On Space or a FreeOrbs call, it plays its Explode animation and
 * passes its orbs to ManaVisuals.main.
 */
using Brimerel.GenerationScripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel
{
    public class ManaElement : MonoBehaviour
    {
        public Image manaElement;
        public Material material;
        public Material materialW3;
        CanvasGroup canvasGroup;

        public float despawnTime = 10f;

        public List<ManaVisuals.ManaOrb> orbs = new List<ManaVisuals.ManaOrb>();

        void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();

            if (FieldGeneration.main.Level.World == Enumerations.Worlds.World3)
                manaElement.material = materialW3;
            else
                manaElement.material = material;
        }

        void Update()
        {
            // Each element checks the key itself, so Space frees the orbs of every active element
            // at once.
            if (Input.GetKeyDown(KeyCode.Space))
                FreeOrbs();

            despawnTime -= Time.deltaTime;
            // With no orbs left, the alpha keeps its last value.
            if (orbs.Count > 0)
                canvasGroup.alpha = orbs[0].fade;
        }

        public void FreeOrbs()
        {
            GetComponent<Animator>().SetTrigger("Explode");
            ManaVisuals.main.FreeOrbs(this, orbs);
        }
    }
}
