/*
 * Keeps this game object alive across scene loads once Start runs.
 */
using UnityEngine;

namespace Brimerel
{
    public class PersistentObject : MonoBehaviour
    {
        private void Start()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
