using UnityEngine;

namespace Brimerel.GenerationScripts
{
    /// <summary>
    /// Component with an empty Start; it currently adds no behaviour to its object.
    /// </summary>
    public class FloatingDirtGeneration: MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            
        }
    }
}
