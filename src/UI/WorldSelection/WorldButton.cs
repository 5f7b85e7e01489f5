/*
 * Drives one world on the world selection screen. Start loads the world's meta, fills the
 * statistics panel with unlocked levels and crystals against their totals, and asks TrophySystem
 * to check crystals. SetMaterialColors applies a tint to the listed materials. Update re-applies
 * the tint when it changes and hides invisibleObjects while the tint's grayscale is 0.1 or lower.
 */
using System.Collections.Generic;
using Brimerel.Enumerations;
using Brimerel.GooglePlay;
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using static Brimerel.Singleplayer.SaveModel;
using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI.WorldSelection
{
    [RequireComponent(typeof(Collider))]
    public class WorldButton : MonoBehaviour
    {
        public WorldAsset worldAsset;
        public LevelSkin WorldSkin;
        public Worlds World;

        public WorldMetaSave Meta { get; private set; }

        public WorldStatisticPanel statisticsPanel;
        public string worldName = string.Empty;

        private Color tint = Color.white;
        /// <summary>
        /// Last tint applied; Update compares against it to avoid setting colors every frame.
        /// </summary>
        private Color oldTint;

        public bool unlocked;

        public List<Material> materials;
        public List<Material> brightMaterials;
        public List<GameObject> invisibleObjects;

        // Use this for initialization
        private void Start()
        {
            Meta = PlayerPrefSave.GetWorldMeta(worldAsset.Name);
            oldTint = tint;
            // Written as unlocked/total, for example "3/12".
            statisticsPanel.levelsText.text = PlayerPrefSave.GetUnlockLevelCountOfWorld(worldAsset) + "/" +
                                            worldAsset.Levels.Count;
            statisticsPanel.crystalsText.text = PlayerPrefSave.calculateCurrentStarsOfWorld(worldAsset) + "/" + worldAsset.MaxStars;
            TrophySystem.Main.checkCrystals(worldAsset);
        }

        void Update()
        {
            if (oldTint != tint)
                SetMaterialColors(tint);

            // A black tint has grayscale 0, so the objects are hidden; white has grayscale 1, so
            // they are shown.
            foreach (var item in invisibleObjects)
            {
                // Turn off, if the object isn't visible anymore
                item.SetActive(tint.grayscale > 0.1);
            }
        }

        public void SetMaterialColors(Color color)
        {

            tint = color;
            oldTint = tint;
            foreach (var mat in materials)
            {
                // Sets both _Color and _TintColor, so shaders using either property follow the
                // tint.
                mat.SetColor("_Color", tint);
                mat.SetColor("_TintColor", tint);
            }
            foreach (var mat in brightMaterials)
            {
                // Bright materials get half the tint, alpha included, so white becomes (0.5, 0.5,
                // 0.5, 0.5).
                mat.SetColor("_Color", tint * 0.5f);
                mat.SetColor("_TintColor", tint * 0.5f);
            }
        }

    }
}
