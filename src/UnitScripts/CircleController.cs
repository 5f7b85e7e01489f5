using UnityEngine;

namespace Brimerel.UnitScripts
{
    // A script that turns a circle in front of the character camera
    [RequireComponent(typeof(MeshFilter))]
    public class CircleController : MonoBehaviour
    {
        Unit unit;

        // An optional arrow tinted with the player color
        public MeshRenderer arrow;
        // Half the width of the circle plane
        public float size = 2f;
        public int maxLife = 4;
        public int life = 4;
        // Angle offset in degrees added to the rotation
        public float offset = 90f;

        // Called to set up the health circle
        private void Start()
        {
            // The parent must carry a Unit, because every later step reads from it.
            unit = transform.parent.GetComponent<Unit>();
            Regenerate();
            if (arrow != null)
            {
                arrow.material.color = Settings.main.GetColor(unit.Player, unit.Team);
            }
            GetComponent<MeshRenderer>().material.SetColor("_Color", Settings.main.GetColor(unit.Player, unit.Team));
            CircleControllerHandler.AddToHandler(this);
        }
        // Called to removed the health circle
        private void OnDestroy()
        {
            CircleControllerHandler.RemoveFromHandler(this);
        }

        // Called to update the hearts
        public void UpdateLife()
        {
            // The count is clamped to at least 1, so a damaged unit always shows one segment. For
            // example, Health 30 of MaxHealth 100 with maxLife 4 gives 1.2, which truncates to 1.
            int lifes = (int)Mathf.Clamp(((float)unit.Health / unit.MaxHealth) * maxLife, 1, maxLife);
            // The mesh is rebuilt only when the segment count changes, not every frame.
            if (lifes != life)
            {
                life = lifes;
                Regenerate();
            }
        }

        // Called to update the circle position and rotation
        public void UpdateMovment(Transform cameraTrans)
        {
            // If in editor and not playing then regenerate mesh
            if (Application.isEditor && !Application.isPlaying)
            {
                // In edit mode the mesh is rebuilt on each call, so changes to size or life made
                // in the inspector show up.
                Regenerate();
            }

            // Get the cameras forward in the x and z axes
            Vector3 look = Vector3.ProjectOnPlane(cameraTrans.forward, Vector3.up).normalized;
            // Atan2(x, z) is the camera's yaw in the ground plane, and offset turns the circle
            // relative to it. A camera looking straight down projects to zero, which gives angle 0
            // plus offset.
            transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(look.x, look.z) * Mathf.Rad2Deg + offset, Vector3.up);
        }

        // Makes the mesh
        void Regenerate()
        {
            // Create a flat plane facing up
            Mesh mesh = new Mesh();
            mesh.vertices = new Vector3[]
            {
                new Vector3(-size,0,-size),
                new Vector3(size,0,-size),
                new Vector3(size,0,size),
                new Vector3(-size,0,size)
            };
            // The UVs read a horizontal window 1/maxLife wide, shifted by life. For example,
            // maxLife 4 and life 3 gives u from 0.25 to 0.5.
            mesh.uv = new Vector2[]
            {
                new Vector2(((float)(maxLife+1-life))/maxLife,0),
                new Vector2(((float)(maxLife+1-life))/maxLife,1),
                new Vector2(((float)(maxLife-life))/maxLife,1),
                new Vector2(((float)(maxLife-life))/maxLife,0)
            };
            // The winding order 0,2,1 and 0,3,2 makes the plane's front face point up.
            mesh.triangles = new int[]
            {
                0,2,1,0,3,2
            };
            mesh.RecalculateNormals();


            GetComponent<MeshFilter>().mesh = mesh;
        }
    }
}
