/*
 * Two parameterless methods log the object's name and then destroy it, one deferred and one
 * immediate.
 */
using UnityEngine;

namespace Brimerel
{
    public class DestroyObject : MonoBehaviour
    {
        void Destroy()
        {
            Debug.Log("Object " + this.name + " destroyed.");
            // Called with one argument, this binds to UnityEngine.Object.Destroy, not to the
            // parameterless method around it.
            Destroy(this.gameObject);
        }

        void DestroyImmediate()
        {
            Debug.Log("Object " + this.name + " immediately destroyed.");
            DestroyImmediate(this.gameObject);
        }
    }
}
