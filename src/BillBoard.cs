/*
 * Registers its transform with the billboard handler on Start and unregisters it on destroy, so
 * the handler keeps it turned toward the camera.
 */
using UnityEngine;

namespace Brimerel
{
    public class BillBoard : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            BillBoardHandler.AddToHandler(transform);
        }

        private void OnDestroy()
        {
            BillBoardHandler.RemoveFromHandler(transform);
        }
    }
}
