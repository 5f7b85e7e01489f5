/*
 * Drives one level marker on the overworld map: its star crystals, lock panel, tint, and a
 * generated mesh of flat paths that grow toward the next levels. Start builds a per-instance mesh,
 * loads the level's save and meta from PlayerPrefSave, and colours the three crystals. Update
 * rebuilds the paths when the transition value changes and reapplies the tint when it changes.
 * TriggerTransition and TriggerUnlock start Animator triggers on this button and its followers,
 * and AnimationFinished hands control to OverworldController.main to queue the next step.
 */
using Brimerel.LevelScripts;
using Brimerel.Singleplayer;
using Brimerel.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace Brimerel.UI
{
    public class OverworldLevelButton : MonoBehaviour
    {
        public Level levelFile;
        public LevelMetaSave Meta { get; private set; }
        public bool startLevel;
        public bool unlocksWorld;
        public WorldAsset world;

        /// <summary>
        /// Progress of the paths toward nextLevels, read by BuildMesh in the 0 to 1 range; Update
        /// forces it to 1 once Meta.levelTransitioned is set.
        /// </summary>
        public float transition;
        float oldTransition;
        MeshFilter meshFilter;
        Mesh mesh;
        public Animator animator;
        public TextMesh levelName;
        public GameObject crystals;
        public VertexColor crystals1;
        public VertexColor crystals2;
        public VertexColor crystals3;
        public Mesh crystalsMesh;
        /// <summary>
        /// Stars required to unlock. With the default -1, Unlocked holds for any star count of zero
        /// or more, and SpawnCleanup shows the lock panel only when this is above zero.
        /// </summary>
        public int crystalCount = -1;
        public GameObject lockPanel;
        public OverworldLevelButton[] nextLevels;
        public GameObject[] glowingObjects;
        public MeshRenderer[] tintObjects;
        public MeshRenderer outlineMesh;

        private void Start()
        {
            meshFilter = GetComponent<MeshFilter>();
            // Replaces any Animator assigned in the inspector with the one on this object.
            animator = GetComponent<Animator>();
            // A new mesh per button, so BuildMesh edits only this instance's paths and not a
            // shared asset.
            mesh = new Mesh();
            meshFilter.mesh = mesh;

            if (levelName != null)
                levelName.text = levelFile.Name;

            BuildMesh();
            oldTransition = transition;

            // The crystals face the camera's horizontal forward direction and stay upright; the
            // lock panel faces the camera directly.
            crystals.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(Camera.main.transform.forward, Vector3.up), Vector3.up);
            lockPanel.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward, Vector3.up);
            foreach (MeshFilter m in crystals.GetComponentsInChildren<MeshFilter>())
            {
                m.mesh = crystalsMesh;
            }

            LevelSave levelSave = levelFile.GetSave();
            if (levelSave != null)
            {
                crystals1.color = levelSave.VictoryStar ? Color.white : Color.black;
                crystals2.color = levelSave.InvincibleStar ? Color.white : Color.black;
                crystals3.color = levelSave.HiddenStar ? Color.white : Color.black;
            }
            else
            {
                crystals1.color = Color.black;
                crystals2.color = Color.black;
                crystals3.color = Color.black;
            }
            Meta = PlayerPrefSave.GetLevelMeta(levelFile.Name);
            // Starting levels are marked spawned and unlocked on the loaded meta object, whatever
            // the saved state.
            if (startLevel)
            {
                Meta.levelSpawned = true;
                Meta.levelUnlocked = true;
            }
            // With the default white tint this yields zero, so the first Update sees a difference
            // and applies the tint.
            oldTint = Color.white - tint;
        }

        public void AnimationFinished()
        {
            // Passes the end of this button's animation to the shared OverworldController, which
            // queues the next transition.
            OverworldController.main.QueueNextTransition();
        }

        public bool Unlocked
        {
            get
            {
                return PlayerPrefSave.GetCurrentStars() >= crystalCount;
            }
        }

        /// <summary>
        /// Half-width of each path strip, texture repeats per unit of path length, and a small lift
        /// above the ground.
        /// </summary>
        readonly float pathThickness = 5;
        readonly float pathUV = 0.1f;
        readonly Vector3 pathOffset = Vector3.up * 0.1f;

        /// <summary>
        /// Builds one quad per next level, running from this button's origin toward that level in
        /// local space; each tip is scaled by a staggered share of transition, so the paths grow
        /// one after another.
        /// </summary>
        public void BuildMesh()
        {
            mesh.Clear();
            List<Vector3> v = new List<Vector3>();
            List<Vector2> u = new List<Vector2>();
            List<int> i = new List<int>();

            for (int j = 0; j < nextLevels.Length; j++)
            {
                int transNum = nextLevels.Length + 1;
                // Example with two next levels (transNum 3): at transition 0.5 the first path is
                // 0.75 of its length and the second 0.25; at 1 both are full, since 1.5 × (1 −
                // 1/3) = 1.
                Vector3 p = transform.InverseTransformPoint(nextLevels[j].transform.position) * Mathf.Clamp01(transNum / 2f * (transition - (float)j / transNum));
                // Perpendicular to the path in the horizontal plane; when p is zero (transition 0)
                // this is zero too and the quad collapses to a point.
                Vector3 d = Vector3.Cross((-p).normalized, Vector3.up);
                v.Add(d * pathThickness + pathOffset);
                v.Add(-d * pathThickness + pathOffset);
                v.Add(p + d * pathThickness + pathOffset);
                v.Add(p - d * pathThickness + pathOffset);
                u.Add(new Vector2(0, 0));
                u.Add(new Vector2(0, 1));
                // U grows with length times pathUV, so the texture tiles along the path instead of
                // stretching.
                u.Add(new Vector2(p.magnitude * pathUV, 0));
                u.Add(new Vector2(p.magnitude * pathUV, 1));
                // Two triangles share the quad's middle edge, indexed from this quad's first
                // vertex.
                int off = v.Count - 4;
                i.AddRange(new int[]
                {
                    off, off + 1, off + 2,
                    off + 2, off + 1, off + 3
                });
            }

            mesh.SetVertices(v);
            mesh.SetUVs(0, u);
            mesh.SetIndices(i.ToArray(), MeshTopology.Triangles, 0);
        }

        private void Update()
        {
            if (Meta.levelTransitioned)
            {
                transition = 1;
            }
            // Rebuilding only on change avoids regenerating the mesh every frame.
            if (transition != oldTransition)
            {
                BuildMesh();
                oldTransition = transition;
            }
            if (oldTint != tint)
            {
                SetMaterialColors(tint);
                oldTint = tint;
            }
        }

        bool unlockTransition;

        /// <summary>
        /// Enables the animators before triggering, and activates each next level so its Spawn
        /// animation can play.
        /// </summary>
        public void TriggerTransition()
        {
            animator.enabled = true;
            animator.SetTrigger("Transition");
            foreach (OverworldLevelButton nextLevel in nextLevels)
            {
                nextLevel.gameObject.SetActive(true);
                nextLevel.animator.enabled = true;
                nextLevel.animator.SetTrigger("Spawn");
            }
        }

        public void TriggerUnlock()
        {
            animator.enabled = true;
            animator.SetTrigger("Unlock");
            unlockTransition = true;
        }

        public void SpawnCleanup()
        {
            if (crystalCount > 0)
            {
                lockPanel.SetActive(true);
            }
        }

        public Color tint = Color.white;
        Color oldTint;

        /// <summary>
        /// Sets _Color to the tint and _TintColor to half of it on every material of each tint
        /// object.
        /// </summary>
        private void SetMaterialColors(Color color)
        {
            foreach (MeshRenderer mr in tintObjects)
            {
                if (mr.materials == null) return;
                foreach (Material m in mr.materials)
                {
                    m.SetColor("_Color", color);
                    m.SetVector("_TintColor", color * 0.5f);
                }
            }
        }

        /// <summary>
        /// Swaps the material on each glowing object that has a MeshRenderer; objects without one
        /// are skipped.
        /// </summary>
        public void SetMaterial(Material m)
        {
            foreach (GameObject g in glowingObjects)
            {
                MeshRenderer mr = g.GetComponent<MeshRenderer>();
                if (mr != null)
                    mr.material = m;
            }
        }
    }
}
