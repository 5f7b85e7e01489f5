/*
 * Recolors this object's mesh vertex colors once on Start, working on a per-object copy of the
 * mesh. With overrideColor every vertex gets newColor. Otherwise only vertices exactly equal to
 * ReplacementColor are switched to newColor through MeshUtility.ReplaceVectorColor.
 */
using UnityEngine;

namespace Brimerel.Utility
{
public class MeshUtilityInstant : MonoBehaviour {
    public Color ReplacementColor;
    public Color newColor;
	public bool overrideColor = false;
    // Use this for initialization
    void Start() {
        Mesh mesh = null;

        SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer) {
            // Copies the shared mesh so that recoloring does not change other renderers using the
            // same asset.
            mesh = Instantiate(skinnedMeshRenderer.sharedMesh);
            skinnedMeshRenderer.sharedMesh = mesh;
        }

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer) {
            // MeshFilter.mesh returns an instance owned by this filter. When both renderer kinds
            // exist, this is the mesh that gets recolored.
            mesh = meshRenderer.GetComponent<MeshFilter>().mesh;
        }

        if (mesh != null) {
            if (overrideColor) {
                Color32[] newColors = mesh.colors32;
                newColors = new Color32[mesh.vertexCount];
                for (int i = 0; i < newColors.Length; i++) {
                    newColors[i] = newColor; //Set the color of each vertex to the new color.
                }
                mesh.colors32 = newColors;
            } else {
                MeshUtility.ReplaceVectorColor(mesh, ReplacementColor, newColor);
            }
        }
    }	
}
}
