/*
 * Destroys the parent object, and this child with it; it expects the object to have a parent
 * transform.
 */
using UnityEngine;

namespace Brimerel
{
    public class DestroyPartentObject : MonoBehaviour
    {
        void Destroy()
        {
            Destroy(transform.parent.gameObject);
        }
    }
}
