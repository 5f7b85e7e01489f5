/*
 * Writes the inspector color into this object's mesh vertex colors via MeshUtility on Start, then
 * again in Update whenever the color has changed since the last write, or on every frame when
 * executeOnUpdate is set; ExecuteInEditMode makes edits show in the editor.
 */
using UnityEngine;
using Brimerel.Singleplayer;
namespace Brimerel.Utility { 
/// <summary>
    /// Skript das die Vertex Color eines Objektes setzt
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshFilter))]
    public class VertexColor : MonoBehaviour
    {

        MeshFilter meshFilter;

        public Color color;
        public bool executeOnUpdate = false;
        Color oldColor;
        // Use this for initialization
        void Start()
        {
            meshFilter = GetComponent<MeshFilter>();
            MeshUtility.ReplaceVectorColor(meshFilter.mesh, color);
            oldColor = color;
        }

        // Update is called once per frame
        void Update()
        {
                if ((Application.isEditor && !Application.isPlaying) || executeOnUpdate)
                {
                    if (oldColor != color)
                    {
                        MeshUtility.ReplaceVectorColor(meshFilter.mesh, color);
                        oldColor = color;
                    }
                }
            
            // Applies changes in any mode, and executeOnUpdate forces a rewrite even when the
            // color is unchanged.
            if (oldColor != color || executeOnUpdate)
            {
                MeshUtility.ReplaceVectorColor(meshFilter.mesh, color);
                oldColor = color;
            }
        }
    }
}
