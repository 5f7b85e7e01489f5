// Stand-in for the Unity engine: GameObject, its components, activity, tags, layers and Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal int sceneHandle;
        internal bool woken;
        string goTag = "Untagged";

        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = Engine.CurrentSceneHandle;
            Engine.Register(this);
            Transform t = new Transform();
            t.Attach(this);
            components = components ?? Type.EmptyTypes;
            foreach (Type c in components) AddComponent(c);
            if (!Engine.Deferring) Engine.Wake(this);
        }

        public Transform transform { get { ThrowIfDestroyed(); return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy
        {
            get { return selfActive && !destroyed && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }
        public string tag { get { return goTag; } set { goTag = value ?? "Untagged"; } }
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get { return Engine.SceneOf(sceneHandle); } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivityChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!r.required.IsAbstract && GetComponent(r.required) == null) AddComponent(r.required);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            if (!Engine.Deferring && woken) Engine.WakeComponent(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Engine.Cast<T>(Collect(typeof(T), false, 0)); }
        public T GetComponentInChildren<T>()
        {
            List<Component> l = Collect(typeof(T), false, 1);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Engine.Cast<T>(Collect(typeof(T), includeInactive, 1)); }
        public T GetComponentInParent<T>()
        {
            List<Component> l = Collect(typeof(T), false, -1);
            return l.Count > 0 ? (T)(object)l[0] : default(T);
        }

        // dir 0: this object only; 1: this and the children, depth first; -1: this and the parents.
        internal List<Component> Collect(Type type, bool includeInactive, int dir)
        {
            List<Component> result = new List<Component>();
            CollectInto(result, type, includeInactive, dir);
            return result;
        }
        void CollectInto(List<Component> result, Type type, bool includeInactive, int dir)
        {
            bool ok = dir == 0 || includeInactive || activeInHierarchy;
            if (ok) foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) result.Add(c);
            if (dir > 0 && ok) foreach (Transform ch in transform.children.ToArray()) ch.gameObject.CollectInto(result, type, includeInactive, dir);
            if (dir < 0 && transform.parentT != null) transform.parentT.gameObject.CollectInto(result, type, includeInactive, dir);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.SendTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i > 0 && t.parentT != null && t.parentT.name == parts[i - 1]) { t = t.parentT; i--; }
                if (i == 0 && (!name.StartsWith("/") || t.parentT == null)) return go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects()) if (go.goTag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects()) if (go.goTag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
