// Stand-in for the Unity engine: the base object with Unity null, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int instanceId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName ?? ""; } set { objectName = value; } }

        /// <summary>
        /// The id comes from a counter starting at 1 on the first call, so ids follow the order of
        /// calls rather than of creation; Unity gives every object its id when the object is made.
        /// </summary>
        public int GetInstanceID() { if (instanceId == 0) instanceId = ++nextId; return instanceId; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        internal void ThrowIfDestroyed()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) Engine.Schedule(t, () => Engine.MarkDestroy(obj));
            else Engine.MarkDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Engine.DontDestroy(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, true, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindLive(type, false)) return o;
            return null;
        }
        public static Object[] FindObjectsOfType(Type type) { return (Object[])Engine.ToArray(Engine.FindLive(type, false), type); }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
