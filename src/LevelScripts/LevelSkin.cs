/*
 * Scriptable skin asset holding the prefabs, materials and colors used to build a level's field,
 * with weighted prefab variants per terrain kind and a helper that turns weights into a selection
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.GenerationScripts;
using UnityEngine;

namespace Brimerel.LevelScripts
{
    public class LevelSkin : ScriptableObject
    {
        /// <summary>
        /// Each terrain kind holds a set of weighted variants; Hole and Water each have a single
        /// model.
        /// </summary>
        [System.Serializable]
        public struct FieldObject
        {
            public FieldObjectModel[] Base;

            public FieldObjectModel[] Ground;

            public FieldObjectModel[] Red;

            public FieldObjectModel[] Green;

            public FieldObjectModel[] Blue;

            public FieldObjectModel[] Mountain;

            public FieldObjectModel[] Mountain2x1;

            public FieldObjectModel Hole;

            public FieldObjectModel[] Wall;

            public FieldObjectModel Water;
        }

        [System.Serializable]
        public struct FieldObjectModel
        {
            /// <summary>
            /// Sets how many times this model appears in the list from generateWeightRandomList.
            /// </summary>
            public int Weight;
            public GameObject NormalPrefab;
            public GameObject MountainPart1;
            public GameObject MountainPart2;
        }

        [System.Serializable]
        public struct Bridges
        {
            public List<GameObject> BridgesStartField;
            public List<GameObject> BridgesSpaceField;
            public List<GameObject> BridgesEndField;
            public List<GameObject> BridgesSoloField;
        }

        public FieldObject Field_Objects;

        public List<GameObject> IceOverlays;

        public float GradientFactor = 1.0f;
        public int GradientLayer = 7;

        public Color FieldColor0;
        public Color FieldColor1;

        public GameObject[] Dirt;
        public GameObject[] DirtInner;
        public GameObject[] DirtOuter;

        public GameObject[] DirtLast;
        public GameObject[] DirtInnerLast;
        public GameObject[] DirtOuterLast;

        public GameObject[] DirtFirst;
        public GameObject[] DirtInnerFirst;
        public GameObject[] DirtOuterFirst;

        public GameObject Background;
        public Color BackgroundColor;
        public Color BackgroundColorTwo;

        public Material WaterMaterial;
        public Bridges Bridge2Ends;
        public GameObject Bridge3Ends;
        public GameObject Bridge4Ends;

        public GameObject WaterParticles;
        public Material PathMaterial;

        /// <summary>
        /// Repeats each model Weight times, so a uniform pick from the result chooses models in
        /// proportion to their weights; e.g. weights 2 and 1 give [A, A, B], a 2/3 and 1/3 chance.
        /// Models with weight zero or less are left out, so the result can be empty.
        /// </summary>
        public static FieldObjectModel[] generateWeightRandomList(FieldObjectModel[] list)
        {
            ArrayList l = new ArrayList();
            foreach (var field in list)
            {
                for (int i = 0; i < field.Weight; i++)
                {
                    l.Add(field);
                }
            }
            return (FieldObjectModel[])l.ToArray(typeof(FieldObjectModel));
        }
    }
}
