using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    // The scene builders: each creates the GameObjects and the game's own components that the
    // named scene holds, with their inspector values, as the scene file would. One file per scene
    // (partial class); the helpers below are shared.
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("MainMenu", MainMenu);
            Engine.RegisterScene(LobbySceneName, Lobby);
            Engine.RegisterScene(MultiplayerPlaySceneName, MultiplayerPlayScene);
            Engine.RegisterScene(LoadingSceneName, Loading);
            Engine.RegisterScene(PlaySceneName, Play);
            Engine.RegisterScene("World1", () => World(1));
            Engine.RegisterScene("World2", () => World(2));
            Engine.RegisterScene("World3", () => World(3));
            Engine.RegisterScene("LeaderboardTest", SavesLeaderboardTest);
            Engine.RegisterScene("demos", Demos);
        }

        // ------ shared helpers ------

        // A GameObject under parent with the given components added.
        public static GameObject Make(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Make(name, parent, typeof(T)).GetComponent<T>();
        }

        public static Camera MainCamera()
        {
            var cam = Add<Camera>("Main Camera");
            cam.gameObject.tag = "MainCamera";
            return cam;
        }

        public static EventSystem EventSystem()
        {
            return Add<EventSystem>("EventSystem");
        }

        // A screen-space overlay canvas.
        public static Canvas Canvas(string name, Transform parent = null)
        {
            var canvas = Add<Canvas>(name, parent);
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            return canvas;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        // A button with an Image and a "Text" child; click wired as the inspector's onClick would be.
        public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = "")
        {
            var b = Make(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            Text("Text", b.transform, label);
            if (onClick != null)
                b.onClick.AddPersistentListener(onClick);
            return b;
        }

        // Sets an inspector field or property (any visibility) by name, as the scene file would.
        public static T Set<T>(T target, string member, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = t.GetField(member, flags);
                if (field != null) { field.SetValue(target, value); return target; }
                var prop = t.GetProperty(member, flags);
                if (prop != null && prop.CanWrite) { prop.SetValue(target, value); return target; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }
    }
}
