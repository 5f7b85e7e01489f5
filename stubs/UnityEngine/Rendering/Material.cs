// Stand-in for the Unity engine: Material and Shader (property values are kept, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

        // Every shader name is known: the stand-in has no shader assets to miss.
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out Shader s) || !s) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value; }
    }

    public class Material : Object
    {
        // Property values (Color, float, Vector4 or Texture) in a list, so that a copy of the
        // material or of its renderer's owner gets its own list.
        internal struct Prop { public string name; public object value; }
        internal List<Prop> props = new List<Prop>();
        [NonSerialized] internal Renderer owner;
        public Shader shader;

        Material() { }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            props = new List<Prop>(source.props);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        object Get(string n)
        {
            foreach (Prop p in props) if (p.name == n) return p.value;
            return null;
        }

        void Set(string n, object v)
        {
            for (int i = 0; i < props.Count; i++) if (props[i].name == n) { props[i] = new Prop { name = n, value = v }; return; }
            props.Add(new Prop { name = n, value = v });
        }

        public void SetColor(string n, Color v) { Set(n, v); }
        public Color GetColor(string n) => Get(n) is Color c ? c : Color.white;
        public void SetFloat(string n, float v) { Set(n, v); }
        public float GetFloat(string n) => Get(n) is float f ? f : 0f;
        public void SetVector(string n, Vector4 v) { Set(n, v); }
        public void SetTexture(string n, Texture t) { Set(n, t); }

        internal Material Copy() => new Material(this) { name = name + " (Instance)" };
    }
}
