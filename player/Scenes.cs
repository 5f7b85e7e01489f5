using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    // The scene builders: each creates the GameObjects and the game's own components that the
    // named scene holds, with their inspector values, as the scene file would.
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("MainMenu", MainMenu);
        }

        static GameObject MainCamera()
        {
            var go = new GameObject("Main Camera", typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 40, 0);
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            new GameObject("EventSystem", typeof(EventSystem));
            return go;
        }

        static void MainMenu()
        {
            MainCamera();
        }
    }
}
