// Stand-in for the Unity engine: Renderer and its kinds (materials and flags are kept, nothing is drawn).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
        }

        /// <summary>
        /// This is read-only in this stub. Unity also lets sharedMaterials and materials be
        /// assigned.
        /// </summary>
        public Material[] sharedMaterials => (Material[])m_Materials.Clone();

        // As in Unity, reading material(s) gives this renderer its own copy of each shared material.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                Own(0);
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null && value.owner == null) value.owner = this;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) Own(i);
                return (Material[])m_Materials.Clone();
            }
        }

        void Own(int i)
        {
            if (m_Materials[i].owner == this) return;
            m_Materials = (Material[])m_Materials.Clone();
            Material m = m_Materials[i].Copy();
            m.owner = this;
            m_Materials[i] = m;
        }

        // World-space box around the mesh, from its local bounds and the transform.
        public Bounds bounds
        {
            get
            {
                Mesh mesh = LocalMesh();
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = local.center, e = local.extents;
                Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        internal virtual Mesh LocalMesh()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null ? f.sharedMesh : null;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Mesh LocalMesh() => sharedMesh;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();

        public void SetVertexCount(int count)
        {
            while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
            if (m_Positions.Count > count) m_Positions.RemoveRange(count, m_Positions.Count - count);
        }

        /// <summary>
        /// An index past the vertex count throws here, where Unity logs an error.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }
}
