/*
 * Builds a flat ribbon mesh each frame along a list of Field objects, with UVs that either scroll
 * over time or are set from UVoffset and UVscale. Update clears the mesh when there is no path or,
 * with clearOnMouseUp, when the left mouse button is up. Otherwise it updates the material offset
 * and resets the transform so that vertices given in world positions land in place. It then
 * rebuilds the mesh: one quad per field, or a fan of quads around an arc where the path turns.
 * Vertex alpha is 0 on the outer edges of the first and last fields, so the ribbon's tips fade. In
 * the editor outside play mode, the mesh is rebuilt only when the path length changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Brimerel.GenerationScripts;

namespace Brimerel.UI
{
	[ExecuteInEditMode]
	public class ShowPath : MonoBehaviour {

		/// <summary>
		/// Scroll animates the texture offset over time; Set uses the fixed UVoffset and UVscale.
		/// </summary>
		public enum ScrollMode
		{
			Scroll = 0,
			Set = 1,
		}

		/// <summary>
		/// Always created in Start, but only shown by the MeshFilter when generateMesh is true.
		/// </summary>
		Mesh mesh;

		MeshFilter meshFilter;
		MeshRenderer meshRenderer;

		public List<Field> path;

		public ScrollMode scrollMode;
		public float UVoffset;

	    /// <summary>
	    /// Ensures the player colour tint is computed only once.
	    /// </summary>
	    private bool isColorAssigned;

		[Tooltip("Whether or not to generate the mesh or use the specified one")]
		public bool generateMesh = true;

		public Vector3 offset = Vector3.zero;

		[Tooltip("Weather to generate only half long fields at the beginning and end")]
		public bool generateHalfEnds = false;

		/// <summary>
		/// Share of the 10-unit width the ribbon fills; 0.8 gives a band 8 units wide.
		/// </summary>
		public float thicknessFactor = 0.8f;
		/// <summary>
		/// Number of points along each corner arc; it yields cornerSegments - 1 quads, so 1 or less
		/// adds no corner geometry.
		/// </summary>
		public int cornerSegments = 5;
		public float UVspeed = 5;
		public float UVscale = 1;
		public float fadeOutTime = 20;
		public bool clearOnMouseUp = false;

		public bool usePlayerColors = true;
		public Color tint = Color.white;

	    /// <summary>
	    /// Path length at the last rebuild; used to skip edit-mode rebuilds when nothing was added
	    /// or removed.
	    /// </summary>
	    private int oldLength;
	    


        // Use this for initialization
        void Start () {
			mesh = new Mesh();
			if(generateMesh)
			{
				meshFilter = GetComponent<MeshFilter>();

				meshFilter.sharedMesh = mesh;
			}
			meshRenderer = GetComponent<MeshRenderer>();
			// Copies the material so that setting _Offset on it does not change other renderers
			// using the same material.
			meshRenderer.sharedMaterial = Instantiate(meshRenderer.sharedMaterial);
		}
	
		// Update is called once per frame
		void Update () {
		    // Setting path to null means a later frame stays cleared until a new path is assigned.
		    if (path == null || path.Count == 0 || (clearOnMouseUp && !Input.GetMouseButton(0)))
		    {
		        path = null;
                if(generateMesh && mesh.vertexCount > 0) mesh.Clear();
		        return;
		    }

		    // Uses unscaled time so scrolling speed does not follow Time.timeScale; at t = 2.3
		    // with UVspeed 5, 11.5 % 1 = 0.5 and the offset is -0.5.
		    if (scrollMode == ScrollMode.Scroll)
		        meshRenderer.sharedMaterial.SetFloat("_Offset", -((Time.unscaledTime * UVspeed)%1));
		    else meshRenderer.sharedMaterial.SetVector("_Offset", new Vector4(UVoffset, 0, UVscale, 1));

            // Vertices are built from world positions of the fields, so the object is put at
            // offset with no rotation to map them one to one.
            transform.position = offset;
			transform.rotation = Quaternion.identity;

			// Detaching from the parent before setting localScale makes the world scale exactly 1,
			// and reattaching with true keeps that world transform.
			var par = transform.parent;
			transform.SetParent(null);
			transform.localScale = Vector3.one;
			transform.SetParent(par, true);

            if ((oldLength == path.Count && Application.isEditor && !Application.isPlaying) || !generateMesh) return;

		    oldLength = path.Count;
            // Needs PlayerController.main and Settings.main to exist; the team colour is
            // brightened as colour × 1.5 + 0.25 grey.
            if (usePlayerColors && !isColorAssigned)
            {
                var script = PlayerController.main.GetComponent<FieldGeneration>();
                this.tint = Settings.main.GetColor(script.player, script.team) * 1.5f + new Color(0.25f,0.25f,0.25f);
                isColorAssigned = true;
            }

		    float distFactor = 1f;


            mesh.Clear();
			using(VertexHelper vh = new VertexHelper())
			{
				float previewFieldPos = 0;
				for(int i = 0; i < path.Count; i++)
				{
					// NaN marks a missing predecessor for the first field, and the corner test
					// below checks for it.
					Vector3 a = i >= 1 ? path[i - 1].transform.position : new Vector3(float.NaN,float.NaN,float.NaN);
					Vector3 b = path[i].transform.position;
					// For the last field the next point is extrapolated as b + (b - a), so the
					// path continues straight past its end.
					Vector3 c = i < path.Count - 1 ? path[i + 1].transform.position : (i == path.Count - 1 && i >= 1) ? b - a + b : new Vector3 (float.NaN, float.NaN, float.NaN);
					// dir points from the next field back toward the current one; the rotations
					// below map local +x onto it.
					Vector3 dir = (b - c).normalized;

                    
					// On a straight run the midpoint of a and c is b itself. With neighbours 10
					// units apart around a right-angle turn, such as a=(0,0,0), b=(10,0,0),
					// c=(10,0,10), the midpoint is about 7.07 from b, so the corner branch is
					// taken.
					if(!float.IsNaN(a.magnitude) && Vector3.Distance((a + c) / 2, b) > 5)
					{
                        // With cornerSegments 5 this adds 4 quads, each spanning 22.5° of a 90°
                        // arc centred on the midpoint shift.
                        for (int j = 0; j < cornerSegments - 1; j++)
						{
							Vector3 shift = (a + c) / 2;
							float aa = (float)j / ((float)cornerSegments - 1);
							float bb = (float)(j + 1) / ((float)cornerSegments - 1);
							Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(dir.z, -dir.x) * Mathf.Rad2Deg - 90 * aa, Vector3.up);
							Quaternion rotation2 = Quaternion.AngleAxis(Mathf.Atan2(dir.z, -dir.x) * Mathf.Rad2Deg - 90 * bb, Vector3.up);
							// For counterclockwise turns the arc is turned another -90° and the
							// fractions are mirrored and swapped, so both the geometry and the UVs
							// run in the right direction.
							if(IsCounterClockwiseOnY(a, b, c))
							{

								rotation *= Quaternion.AngleAxis(-90, Vector3.up);
								rotation2 *= Quaternion.AngleAxis(-90, Vector3.up);

								aa = ((float)cornerSegments - 2 - j) / ((float)cornerSegments - 1);
								bb = ((float)cornerSegments - 2 - j + 1) / ((float)cornerSegments - 1);
                                var s = aa; aa = bb; bb = s;
							}

							// Inner radius 10·(1−t)/2 and outer radius 10·(1−(1−t)/2): with t =
							// 0.8 these are 1 and 9, a band 8 wide that matches the straight
							// quads.
							vh.AddVert(shift + rotation * new Vector3 (0, 0, 10 * (1-thicknessFactor)/2), tint * new Color(1,1,1,1), new Vector2(previewFieldPos + distFactor - aa * distFactor, 0));
							vh.AddVert(shift + rotation2 * new Vector3 (0, 0, 10 * (1-thicknessFactor)/2), tint * new Color(1,1,1,1), new Vector2(previewFieldPos + distFactor - bb * distFactor, 0));
							vh.AddVert(shift + rotation2 * new Vector3 (0, 0, 10 * (1-(1-thicknessFactor)/2)), tint * new Color(1,1,1,1), new Vector2(previewFieldPos + distFactor - bb * distFactor, 1));
							vh.AddVert(shift + rotation * new Vector3 (0, 0, 10 * (1-(1-thicknessFactor)/2)), tint * new Color(1,1,1,1), new Vector2(previewFieldPos + distFactor - aa * distFactor, 1));
						}
						// Each field advances u by one unit whether it is a straight field or a
						// corner, so the texture repeats once per field.
						previewFieldPos += distFactor;
					}
					else 
					{
						Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(-dir.z, dir.x) * Mathf.Rad2Deg, Vector3.up);

					    // Half ends make the ribbon start and stop at the centres of the first and
					    // last fields instead of their outer edges.
					    if (generateHalfEnds && (i == 0 || i == path.Count - 1))
					    {
                            if(i == 0)
					        {
					            // The first field keeps only its forward half (x from -5 to 0);
					            // alpha 0 at x = 0 fades in from the field centre.
					            vh.AddVert(b + rotation * new Vector3(-5f,0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor, 1));
					            vh.AddVert(b + rotation * new Vector3(0,0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos/2, 1));
					            vh.AddVert(b + rotation * new Vector3(0,0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos/2, 0));
					            vh.AddVert(b + rotation * new Vector3(-5f,0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor, 0));

                            }
					        else if(i == path.Count - 1)
                            {
							    // The last field keeps only its back half (x from 0 to 5), with
							    // alpha 0 at the centre.
							    vh.AddVert(b + rotation * new Vector3(0, 0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor*(1f/2), 1));
							    vh.AddVert(b + rotation * new Vector3(5f, 0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos, 1));
							    vh.AddVert(b + rotation * new Vector3(5f, 0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos, 0));
							    vh.AddVert(b + rotation * new Vector3(0, 0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor*(1f/2), 0));
                            }
					        previewFieldPos += distFactor;
                            continue;
                            
					    }
						// Alpha 0 falls on the back edge (+x) of the first field and on the
						// forward edge (-x) of the last field.
						vh.AddVert(b + rotation * new Vector3(-5f,0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor, 1));
						vh.AddVert(b + rotation * new Vector3(5f, 0, 5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos, 1));
						vh.AddVert(b + rotation * new Vector3(5f, 0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == 0 ? 0:1)), new Vector2(previewFieldPos, 0));
						vh.AddVert(b + rotation * new Vector3(-5f,0, -5*thicknessFactor), tint * new Color(1, 1, 1, (i == path.Count - 1 ? 0:1)), new Vector2(previewFieldPos + distFactor, 0));
						previewFieldPos += distFactor;
					}
				}

				// Every branch above adds exactly four vertices per quad, so each block of four
				// becomes two triangles.
				for(int i = 0; i < vh.currentVertCount; i+=4)
				{
					vh.AddTriangle(i, i+1, i+2);
					vh.AddTriangle(i+2, i+3, i);
				}

				vh.FillMesh(mesh);
			}
		}

		void OnDisable()
		{
			if(mesh != null) mesh.Clear();
		}

		/// <summary>
		/// Sums (x2−x1)(z2+z1) over the triangle's edges in the x/z plane. For (0,0,0), (10,0,0),
		/// (10,0,10) the sum is 0 + 0 − 100 = −100, and a negative sum counts as counterclockwise.
		/// </summary>
		bool IsCounterClockwiseOnY(Vector3 p1, Vector3 p2, Vector3 p3)
		{
			return ((p2.x - p1.x) * (p2.z + p1.z) + (p3.x - p2.x) * (p3.z + p2.z) + (p1.x - p3.x) * (p1.z + p3.z)) < 0f;
		}
    }
}
