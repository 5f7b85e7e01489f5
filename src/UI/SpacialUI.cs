/*
 * Redraws, every frame and also in the editor, two square quads centred on the world origin with a
 * half-size of lifeSize. A green quad lies at ground level and a red one sits lifeSize/2 above it.
 * The world corner points are converted into local space, so the squares stay fixed in the world
 * wherever this object sits. The Mesh property reads the filter's sharedMesh, so Start must assign
 * a new mesh before Update writes to it. RegisterSpawner only collects SpawnScript references into
 * spawnList.
 */
using System.Collections.Generic;

using Brimerel.BaseScripts;

using UnityEngine;
using UnityEngine.UI;

namespace Brimerel.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class SpacialUI : MonoBehaviour {

        /// <summary>
        /// Half the width of each square; 10 gives corners from (-10, y, -10) to (10, y, 10) and
        /// puts the red square at height 5.
        /// </summary>
        public float lifeSize = 10;

        MeshFilter meshFilter;
        MeshRenderer meshRenderer;

        Mesh Mesh { get
            {
                return meshFilter.sharedMesh;
            }
        }
        
        // Use this for initialization
        void Start () {
            meshFilter = GetComponent<MeshFilter>();
            meshFilter.sharedMesh = new Mesh();
        }
        
        List<SpawnScript> spawnList = new List<SpawnScript>();

        // Update is called once per frame
        void Update () {
            Vector3 point;
            // The squares are centred on the world origin, not on this object's position.
            point = new Vector3();

            List<Vector3> verticies = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<Color> colors = new List<Color>();

            verticies.Add(transform.InverseTransformPoint(point + new Vector3(-1, 0,-1) * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.green);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(1 , 0,-1)  * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.green);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(1 , 0,1)   * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.green);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(-1 , 0,1)  * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.green);

            verticies.Add(transform.InverseTransformPoint(point + new Vector3(-1, 0.5f,-1) * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.red);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(1 , 0.5f,-1)  * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.red);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(1 , 0.5f,1)   * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.red);
            verticies.Add(transform.InverseTransformPoint(point + new Vector3(-1 , 0.5f,1)  * lifeSize));
            uv.Add(Vector2.zero);
            colors.Add(Color.red);

            // The uv and colors arrays are built with one entry per vertex, which Unity requires
            // to match the vertex count.
            Mesh.vertices = verticies.ToArray();
            Mesh.uv = uv.ToArray();
            Mesh.colors = colors.ToArray();
            
            // Quad topology takes four indices per face; listing 3,2,1,0 rather than 0,1,2,3
            // reverses the winding and so which side is front-facing.
            Mesh.SetIndices(new int[]{ 3, 2, 1, 0 ,7,6,5,4}, MeshTopology.Quads, 0);
            
        }

        /// <summary>
        /// Appends without checking, so a spawner registered twice appears twice.
        /// </summary>
        public void RegisterSpawner(SpawnScript s)
        {
            spawnList.Add(s);
        }

    }
}
