// Stand-in for the Unity engine: Instantiate's copy of a hierarchy and of its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, bool setPose, Vector3 pos, Quaternion rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (src == null)
            {
                Type type = original.GetType();
                Object copy = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type));
                copy.name = original.name + "(Clone)";
                map[original] = copy;
                CopyFields(original, copy, map);
                if (copy is ScriptableObject) Engine.assets.Add(copy);
                return copy;
            }
            Engine.Build(() =>
            {
                GameObject root = CloneTree(src, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component c) CopyFields(c, kv.Value, map);
                Transform t = root.transform;
                t.position = setPose ? pos : src.transform.position;
                t.rotation = setPose ? rot : src.transform.rotation;
            });
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.selfActive = src.selfActive;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            Transform st = src.transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            List<Component> made = new List<Component>();
            foreach (Component c in src.components.ToArray())
            {
                if (c.destroyed || c is Transform) continue;
                // A component that a RequireComponent already added stands for the source's own.
                Component m = go.components.Find(x => x.GetType() == c.GetType() && !made.Contains(x)) ?? go.AddComponent(c.GetType());
                made.Add(m);
                map[c] = m;
            }
            foreach (Transform child in st.children.ToArray())
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        // Stand-in engine types copy every field but the [NonSerialized] (runtime-only) ones; the game's
        // scripts only what Unity serializes: public or [SerializeField] fields of serializable types.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
                bool all = Engineside(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (!f.IsLiteral && (all ? !f.IsDefined(typeof(NonSerializedAttribute), false) : Serialized(f)))
                        f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        // Unity's serializer leaves no serialized field of a script null: strings are "", arrays and
        // lists empty, serializable classes (UnityEvent too) new instances, as a scene file gives them.
        internal static void FillDefaults(object o, int depth)
        {
            for (Type t = o.GetType(); t != null && !Engineside(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    if (f.IsLiteral || !Serialized(f) || typeof(Object).IsAssignableFrom(ft) || f.GetValue(o) != null) continue;
                    object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0)
                        : depth < 7 && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(ft, true) : null;
                    if (v == null) continue;
                    if (!(v is string) && !(v is IEnumerable)) FillDefaults(v, depth + 1);
                    f.SetValue(o, v);
                }
        }

        static bool Engineside(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && ElementOk(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return ElementOk(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(YieldInstruction).IsAssignableFrom(t)) return false;
            return Engineside(t) || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static bool ElementOk(Type t) { return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && SerializableType(t); }

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            if (v is Object o) return map.TryGetValue(o, out m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && Engineside(t)) return v;
            // A listener wired to a method of an Object inside the hierarchy calls the clone's.
            if (v is Delegate d)
                return d.GetInvocationList().Length == 1 && d.Target is Object target && map.TryGetValue(target, out m)
                    ? Delegate.CreateDelegate(t, m, d.Method) : v;
            if (!t.IsValueType && map.TryGetValue(v, out m)) return m;
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = b;
                for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)Activator.CreateInstance(t);
                map[v] = dst;
                foreach (object item in (IList)v) dst.Add(Copy(item, map));
                return dst;
            }
            if (!SerializableType(t)) return v;
            object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            if (!t.IsValueType) map[v] = copy;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
            {
                bool all = Engineside(bt);
                foreach (FieldInfo f in bt.GetFields(Fields))
                    if (!f.IsLiteral && (all ? !f.IsDefined(typeof(NonSerializedAttribute), false) : Serialized(f)))
                        f.SetValue(copy, Copy(f.GetValue(v), map));
            }
            return copy;
        }
    }
}
