/*
 * Holds a level skin and a vertex-color material for inspector setup; Awake only looks up the
 * Camera component and keeps no reference to it.
 */
using UnityEngine;
using Brimerel.LevelScripts;


namespace Brimerel.CameraScripts
{
    public class CameraSkinChanges : MonoBehaviour
    {
        public LevelSkin Skin;

        public Material VertexColorOnlyMaterial;

        // Use this for initialization
        void Awake()
        {
            Camera cam = GetComponent<Camera>();
        }
    }
}
