/*
 * Removes its parent object when Destroy is called; its other members have empty bodies.
 */
using UnityEngine;

namespace Brimerel.UI
{
    public class WaypointController : MonoBehaviour
    {

        public WaypointController()
        {
        }

        // Update is called once per frame
        private void LateUpdate()
        {
        }

        public void Destroy()
        {
            // Destroying the parent also removes this object, which is its child.
            Destroy(transform.parent.gameObject);
        }

        public void Activate()
        {

        }

    }
}
