/*
 * Holds shared game configuration on one scene object, reachable through the static main field:
 * colors, prefabs and materials. On Awake it publishes itself and turns the serialized
 * type-to-prefab link arrays into dictionaries. GetColor picks a player's color, using
 * team-relative palettes when the field generator has a single-player component.
 * GeneratePlayerMeshArray has to run before GenerateUnitMeshesForPlayer, which stores one
 * recolored mesh copy per player and element color.
 */
using UnityEngine;
using System.Collections.Generic;
using Brimerel.GenerationScripts;
using Brimerel.Utility;
using Brimerel.LevelScripts;
using Brimerel.Skills;
using System;

namespace Brimerel
{
    public class Settings : MonoBehaviour
    {

        public bool AlwaysTutorial = true;

        public LevelSkin DefaultSkin;

        /// <summary>
        /// Fallback palette, indexed directly by player number, used when there is no single-player
        /// field component.
        /// </summary>
        [SerializeField]
        private Color[] PlayerColor = new Color[6];
        /// <summary>
        /// Palette for players on the local team, indexed by how many same-team players come before
        /// each one.
        /// </summary>
        [SerializeField]
        private Color[] PlayerTeamColor = new Color[3];
        [SerializeField]
        private Color[] PlayerEnemyColor = new Color[3];

        /// <summary>
        /// Rows are players and columns follow the ElementColor indices. It stays null until
        /// GeneratePlayerMeshArray allocates it.
        /// </summary>
        public Mesh[,] PlayerUnitMeshes;
        /// <summary>
        /// Vertex color in a unit mesh that gets swapped for the player's color.
        /// </summary>
        public Color32 PlayerReplacementColor = new Color32(0, 0, 0, 255);
        /// <summary>
        /// Vertex color that gets swapped for each entry of ElementColor.
        /// </summary>
        public Color32 ElementReplacmentColor = new Color32(0, 0, 0, 255);
        public Color32[] ElementColor = new Color32[3];
        public GameObject CollectAbleStarPrefab;
        public GameObject ManaPrefab;

        public Material VertexColorMaterial;
        public Material VertexColorBackgroundMaterial;

        public enum BossType
        {
            None,
            World1,
            World2,
            World3
        }

        public enum UnitType
        {
            Knight,
            Golem,
            Knogga,
            Samurai
        }

        public enum BaseType
        {
            KnightBase,
            Cave,
            Tent,
            Iglo
        }

        /// <summary>
        /// Inspector-editable pairs of enum value and prefab. Awake copies them into the
        /// dictionaries below.
        /// </summary>
        [SerializeField]
        private BossPrefabLink[] BossPrefabLinks = new BossPrefabLink[1];

        [SerializeField]
        private UnitPrefabLink[] UnitPrefabLinks = new UnitPrefabLink[1];

        [SerializeField]
        private BasePrefabLink[] BasePrefabLinks = new BasePrefabLink[1];

        /// <summary>
        /// Dictionary.Add throws if the same type appears twice in the link array.
        /// </summary>
        public Dictionary<BossType, GameObject> BossPrefabs = new Dictionary<BossType, GameObject>();

        public Dictionary<UnitType, GameObject> UnitPrefabs = new Dictionary<UnitType, GameObject>();

        public Dictionary<BaseType, GameObject> BasePrefabs = new Dictionary<BaseType, GameObject>();

        public const string BundleInfosFileName = "BundleInfos.txt";

        public const string BundleInfosTargetFile = "Assets/Resources/BundleInfos.txt";

        [System.Serializable]
        private struct BossPrefabLink
        {
            public BossType Typ;
            public GameObject Prefab;
        }

        [System.Serializable]
        private struct UnitPrefabLink
        {
            public UnitType Typ;
            public GameObject Prefab;
        }

        [System.Serializable]
        private struct BasePrefabLink
        {
            public BaseType Typ;
            public GameObject Prefab;
        }

        public int DefaultMaxUnitCount = 30;

        public int CurrentMaxLevel = 30;

        /// <summary>
        /// Set in Awake, so it is null before this component has woken.
        /// </summary>
        public static Settings main = null;
        [System.Serializable]
        public struct FieldColors
        {
            public Color FieldColor0;
            public Color FieldColor1;
        }
        [SerializeField]
        public FieldColors[] Field_Colors=new FieldColors[3];

        void Awake()
        {
            main = this;
            foreach (BossPrefabLink item in BossPrefabLinks)
            {
                BossPrefabs.Add(item.Typ, item.Prefab);
            }
            foreach (UnitPrefabLink item in UnitPrefabLinks)
            {
                UnitPrefabs.Add(item.Typ, item.Prefab);
            }

            foreach (BasePrefabLink item in BasePrefabLinks)
            {
                BasePrefabs.Add(item.Typ, item.Prefab);
            }
        }

        /// <summary>
        /// Counts the players with a lower index that are on the same side, so colors go out in
        /// player order within each side. With teams {0,1,0} and local team 0, asking for player 2
        /// with team 0 counts player 0 only, giving PlayerTeamColor[1].
        /// </summary>
        public Color GetColor(int player, int team)
        {
            // FieldGeneration.main is used without a null check. Whether it carries the
            // single-player component decides which palette applies.
            SP_FieldGeneration field = FieldGeneration.main.GetComponent<SP_FieldGeneration>();
            if (field)
            {

                int slot = 0;
                if (field.team == team)
                {
                    for (int i = 0; i < player; i++)
                    {
                        if (field.teams[i] == field.team)
                        {
                            slot++;
                        }
                    }

                    return PlayerTeamColor[slot];
                }
                else
                {
                    // Enemy players are counted the same way across every team other than the
                    // local one.
                    for (int i = 0; i < player; i++)
                    {
                        if (field.teams[i] != field.team)
                        {
                            slot++;
                        }
                    }
                    return PlayerEnemyColor[slot];
                }
            }
            else
            {
                return PlayerColor[player];
            }
        }

        public void GeneratePlayerMeshArray(int playerCount)
        {
            // One column per element color, matching the loop in GenerateUnitMeshesForPlayer.
            PlayerUnitMeshes = new Mesh[playerCount, ElementColor.Length];
        }

        public void GenerateUnitMeshesForPlayer(int player, int team, Mesh mesh)
        {
            for (int i = 0; i < ElementColor.Length; i++)
            {
                // Each element gets its own copy, so recoloring leaves the passed-in mesh
                // unchanged.
                Mesh m = Instantiate<Mesh>(mesh);
                MeshUtility.ReplaceVectorColor(m, PlayerReplacementColor, GetColor(player,team));

                // The player color is swapped in first, then the element color, on the same copy.
                MeshUtility.ReplaceVectorColor(m, ElementReplacmentColor, ElementColor[i]);
                PlayerUnitMeshes[player, i] = m;
            }
        }
    }
}
