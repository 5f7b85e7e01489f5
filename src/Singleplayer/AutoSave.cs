/*
 * Keeps a single AutoSave object alive across scene loads and calls PlayerPrefSave.SaveAll
 * whenever the application loses focus or quits.
 */
using UnityEngine;

namespace Brimerel.Singleplayer
{
    public class AutoSave : MonoBehaviour
    {
        static AutoSave Instance = null;

        void Start()
        {
            DontDestroyOnLoad(gameObject);

            // The first instance is kept, and any later copy is destroyed immediately.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        void OnApplicationFocus(bool focusStatus)
        {
            if (!focusStatus)
            {
                PlayerPrefSave.SaveAll();
            }
        }

        void OnApplicationQuit()
        {
            PlayerPrefSave.SaveAll();
        }
    }
}
