// Stand-in for the Unity engine: Mesh, MeshFilter, CombineInstance (mesh data is really stored and combined).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Color32[] m_Colors32;   // set when the colours came in as bytes; kept exact
        List<int[]> m_Indices = new List<int[]> { new int[0] };
        List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds m_Bounds;
        [NonSerialized] internal MeshFilter owner;

        public Mesh() { name = ""; }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance",
            m_Vertices = (Vector3[])m_Vertices.Clone(),
            m_Normals = (Vector3[])m_Normals.Clone(),
            m_UV = (Vector2[])m_UV.Clone(),
            m_Colors = (Color[])m_Colors.Clone(),
            m_Colors32 = (Color32[])m_Colors32?.Clone(),
            m_Indices = m_Indices.ConvertAll(a => (int[])a.Clone()),
            m_Topology = new List<MeshTopology>(m_Topology),
            m_Bounds = m_Bounds
        };

        public int vertexCount => m_Vertices.Length;
        /// <summary>
        /// A vertex array of any length is accepted here with no check against the indices already
        /// set, while Unity reports an error when the new array has fewer vertices than the
        /// triangles refer to.
        /// </summary>
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Bounds bounds => m_Bounds;

        public Color[] colors
        {
            get => m_Colors32 != null ? Array.ConvertAll(m_Colors32, c => (Color)c) : (Color[])m_Colors.Clone();
            set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); m_Colors32 = null; }
        }

        public Color32[] colors32
        {
            get => m_Colors32 != null ? (Color32[])m_Colors32.Clone() : Array.ConvertAll(m_Colors, c => (Color32)c);
            set { m_Colors32 = (Color32[])(value ?? new Color32[0]).Clone(); m_Colors = new Color[0]; }
        }

        internal int subMeshCount
        {
            get => m_Indices.Count;
            set
            {
                while (m_Indices.Count < value) { m_Indices.Add(new int[0]); m_Topology.Add(MeshTopology.Triangles); }
                if (value >= 1 && m_Indices.Count > value) { m_Indices.RemoveRange(value, m_Indices.Count - value); m_Topology.RemoveRange(value, m_Topology.Count - value); }
            }
        }

        // All triangle indices of every triangle submesh; setting them makes one submesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < m_Indices.Count; i++) if (m_Topology[i] == MeshTopology.Triangles) all.AddRange(m_Indices[i]);
                return all.ToArray();
            }
            set
            {
                // No index is checked against the vertex count here, while Unity rejects triangles
                // that point past the vertices.
                m_Indices = new List<int[]> { (int[])value.Clone() };
                m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        public void SetVertices(List<Vector3> v) { m_Vertices = v.ToArray(); }
        /// <summary>
        /// Only channel 0 is kept in this stub, and any other channel is silently dropped, while
        /// Unity stores the other channels as further UV sets.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_UV = uvs.ToArray(); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // An out-of-range submesh index makes this stub add empty submeshes up to it, while
            // Unity fails with a submesh-out-of-bounds error.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_Indices[submesh] = (int[])indices.Clone();
            m_Topology[submesh] = topology;
            RecalculateBounds();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_Colors32 = null;
            m_Indices = new List<int[]> { new int[0] };
            m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
            m_Bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // Per vertex: the sum of the area-weighted normals of its triangles (clockwise front faces).
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_Indices.Count; s++)
            {
                int[] idx = m_Indices[s];
                int step = m_Topology[s] == MeshTopology.Quads ? 4 : 3;
                if (m_Topology[s] != MeshTopology.Triangles && m_Topology[s] != MeshTopology.Quads) continue;
                for (int i = 0; i + step - 1 < idx.Length; i += step)
                    for (int t = 1; t + 1 < step; t++)
                    {
                        int a = idx[i], b = idx[i + t], c = idx[i + t + 1];
                        Vector3 fn = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                        n[a] += fn; n[b] += fn; n[c] += fn;
                    }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        // Appends every instance's vertices (moved by its matrix), attributes and chosen submesh.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Color32> col = new List<Color32>();
            List<int[]> subs = new List<int[]>();
            List<MeshTopology> topo = new List<MeshTopology>();
            bool anyNormals = false, anyUV = false, anyCol = false;
            foreach (CombineInstance ci in combine) if (ci.mesh != null)
            {
                anyNormals |= ci.mesh.m_Normals.Length > 0;
                anyUV |= ci.mesh.m_UV.Length > 0;
                anyCol |= ci.mesh.m_Colors.Length > 0 || ci.mesh.m_Colors32 != null && ci.mesh.m_Colors32.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndex = v.Count, count = m.m_Vertices.Length;
                Matrix4x4 normalMatrix = useMatrices ? ci.transform.inverse : default;
                for (int i = 0; i < count; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(m.m_Vertices[i]) : m.m_Vertices[i]);
                    if (anyNormals)
                    {
                        Vector3 nv = i < m.m_Normals.Length ? m.m_Normals[i] : Vector3.zero;
                        // Normals go through the inverse transpose of the matrix.
                        if (useMatrices) nv = new Vector3(
                            normalMatrix.m00 * nv.x + normalMatrix.m10 * nv.y + normalMatrix.m20 * nv.z,
                            normalMatrix.m01 * nv.x + normalMatrix.m11 * nv.y + normalMatrix.m21 * nv.z,
                            normalMatrix.m02 * nv.x + normalMatrix.m12 * nv.y + normalMatrix.m22 * nv.z).normalized;
                        n.Add(nv);
                    }
                    if (anyUV) uv.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
                }
                if (anyCol)
                {
                    Color32[] c = m.colors32;
                    for (int i = 0; i < count; i++) col.Add(i < c.Length ? c[i] : new Color32(255, 255, 255, 255));
                }
                int sub = Math.Min(Math.Max(ci.subMeshIndex, 0), m.m_Indices.Count - 1);
                int[] src = m.m_Indices[sub], dst = new int[src.Length];
                for (int i = 0; i < src.Length; i++) dst[i] = src[i] + baseIndex;
                if (mergeSubMeshes && subs.Count > 0 && topo[0] == m.m_Topology[sub])
                {
                    int[] joined = new int[subs[0].Length + dst.Length];
                    subs[0].CopyTo(joined, 0);
                    dst.CopyTo(joined, subs[0].Length);
                    subs[0] = joined;
                }
                else
                {
                    subs.Add(dst);
                    topo.Add(m.m_Topology[sub]);
                }
            }
            Clear();
            m_Vertices = v.ToArray();
            m_Normals = n.ToArray();
            m_UV = uv.ToArray();
            if (anyCol) m_Colors32 = col.ToArray();
            if (subs.Count > 0) { m_Indices = subs; m_Topology = topo; }
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // As in Unity, reading mesh puts a copy of a mesh this filter does not own on it.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh { owner = this };
                else if (m_Mesh.owner != this) { m_Mesh = m_Mesh.Copy(); m_Mesh.owner = this; }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null && value.owner == null) value.owner = this;
            }
        }
    }
}
