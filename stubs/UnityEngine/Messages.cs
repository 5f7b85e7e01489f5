// Stand-in for the Unity engine: messages found by name on MonoBehaviours (any visibility).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The method with one parameter when a value is passed, else none; the other form if only that exists.
        static MethodInfo Find(Type type, string name, bool hasArg)
        {
            var key = (type, name, hasArg ? 1 : 0);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            MethodInfo any = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (hasArg ? 1 : 0)) { found = m; break; }
                    if (n <= 1 && any == null) any = m;
                }
            found = found ?? any;
            cache[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Find(mb.GetType(), name, hasArg || arg != null);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // Engine messages: a method returning IEnumerator runs as a coroutine, as Start may.
        internal static void Lifecycle(MonoBehaviour mb, string name, object arg = null)
        {
            if (Find(mb.GetType(), name, arg != null) == null) return;
            object r = Call(mb, name, arg, arg != null);
            if (r is IEnumerator e) Coroutines.Start(mb, e, null);
        }

        internal static bool SendTo(GameObject go, string name, object arg)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed || Find(mb.GetType(), name, arg != null) == null) continue;
                any = true;
                object r = Call(mb, name, arg, arg != null);
                if (r is IEnumerator e) Coroutines.Start(mb, e, null);
            }
            return any;
        }
    }
}
