using UnityEngine;

namespace Brimerel.Utility
{
public class MeshUtility 
{
    /// <summary>
    /// Every vertex gets the colour, converted to Color32 bytes.
    /// </summary>
    public static void ReplaceVectorColor(Mesh mesh, Color color)
    {
        //Create a Color32 array the same length as the vertex count.
        Color32[] new_vert_colors = new Color32[mesh.vertexCount];

        for (int i = 0; i < new_vert_colors.Length; i++)
        {
            new_vert_colors[i] = color; //Set the color of each vertex to the new color.
        }

        mesh.colors32 = new_vert_colors; //Set the Color32 array as the colors in the mesh. This will set all vertices to the new color.
    }

    /// <summary>
    /// Recolours only vertices whose colour matches. Each Color32 is widened to Color for the
    /// comparison, so replacementColor must sit on the 1/255 steps to match. Returns true if any
    /// vertex changed; a mesh without vertex colours returns false.
    /// </summary>
    public static bool ReplaceVectorColor(Mesh mesh, Color replacementColor, Color newColor)
    {
        bool overriden = false;

        Color32[] colors = mesh.colors32; //Get the vertex color array from the mesh.

        for (int i = 0; i < colors.Length; i++)
        { //Loop through every color.

            if (colors[i] == replacementColor)
            { //If the color matches the one that we want to replace..
                colors[i] = newColor; //Then change it to the color that we defined.
                overriden = true;
            }
        }

        mesh.colors32 = colors; //Set the Color32 array as the colors in the mesh.
        return overriden;
    }

    /// <summary>
    /// Expects one colour per vertex. A mesh without vertex colours has an empty colour array, and
    /// indexing it throws.
    /// </summary>
    public static void DebugVertexColor(Mesh mesh)
    {

		Vector3[] vertices = mesh.vertices;
		Color32[] colors = mesh.colors32;

		for (int i = 0; i < vertices.Length; i ++) {
			Debug.Log(string.Format("Vertex: {0}, Color: {1}", vertices[i], colors[i]));
		}
    }

	/// <summary>
	/// GetComponentsInChildren includes meshObject itself, and each filter must have a
	/// MeshRenderer. Source renderers are only disabled, not removed.
	/// </summary>
	public static void CombineMeshesInChildren(GameObject meshObject, Material material)
	{

		MeshFilter[] meshFilters = meshObject.GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		
		for (int i = 0; i < meshFilters.Length; i++) {
			var meshFilter = meshFilters[i];
			combine[i].mesh = meshFilter.sharedMesh;
			// localToWorldMatrix bakes each part into world space.
			combine[i].transform = meshFilter.transform.localToWorldMatrix;
			meshFilter.GetComponent<MeshRenderer>().enabled = false;
		}
		
		Mesh combinedMesh = new Mesh ();
		combinedMesh.CombineMeshes (combine);

		MeshFilter combinedMeshFilter = meshObject.AddComponent<MeshFilter> ();
		MeshRenderer combinedMeshRenderer = meshObject.AddComponent<MeshRenderer> ();
		combinedMeshRenderer.sharedMaterial = material;
		
		combinedMeshFilter.mesh = combinedMesh;

	}

	/// <summary>
	/// Same as CombineMeshesInChildren, but the filters may come from anywhere in the scene.
	/// </summary>
	public static void CombineMeshes(GameObject newMeshObject, MeshFilter[] meshList, Material material)
	{
		
		CombineInstance[] combine = new CombineInstance[meshList.Length];
		
		for (int i = 0; i < meshList.Length; i++) {
			var meshFilter = meshList[i];
			combine[i].mesh = meshFilter.sharedMesh;
			combine[i].transform = meshFilter.transform.localToWorldMatrix;
			meshFilter.GetComponent<MeshRenderer>().enabled = false;
		}
		
		Mesh combinedMesh = new Mesh ();
		combinedMesh.CombineMeshes (combine);
		
		MeshFilter combinedMeshFilter = newMeshObject.AddComponent<MeshFilter> ();
		MeshRenderer combinedMeshRenderer = newMeshObject.AddComponent<MeshRenderer> ();
		combinedMeshRenderer.sharedMaterial = material;
		
		combinedMeshFilter.mesh = combinedMesh;
		
	}
}
}
