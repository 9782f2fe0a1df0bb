// Stand-in of UnityEngine.Material and UnityEngine.Shader (Unity's engine API) for running the scripts under plain .NET.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A named shader; nothing is compiled or drawn. Find returns one shader per name.</summary>
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// Any name gives a shader: it is made on first request and then reused. Unity instead
        /// returns null for a name that matches no shader.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (byName)
            {
                if (!byName.TryGetValue(name, out Shader shader))
                {
                    shader = new Shader { name = name };
                    byName[name] = shader;
                }
                return shader;
            }
        }
    }

    /// <summary>
    /// A property bag keyed by shader property name: numbers, colours and vectors share one slot
    /// per name, as a shader declares one type per property; textures have their own slots,
    /// with offset and scale kept under "name_ST" as in Unity.
    /// </summary>
    public class Material : Object
    {
        [Serializable]
        private struct Property
        {
            public string name;
            public Vector4 value;
            public Texture texture;
        }

        private List<Property> properties = new List<Property>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
            // Only "_Color" starts set, to white. In Unity, a new material starts with every
            // property its shader declares, at the shader's defaults; this stub declares no
            // others.
            SetColor("_Color", Color.white);
        }

        public Material(Material source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            name = source.name;
            properties = new List<Property>(source.properties);
        }

        /// <summary>Unity's built-in materials that renderers start with.</summary>
        internal static Material Default(string materialName, string shaderName)
        {
            return new Material(Shader.Find(shaderName)) { name = materialName };
        }

        /// <summary>The "_Color" property.</summary>
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        /// <summary>The "_MainTex" property.</summary>
        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset("_MainTex");
            set => SetTextureOffset("_MainTex", value);
        }

        public void SetFloat(string name, float value) => SetVector(name, new Vector4(value, 0f, 0f, 0f));

        public void SetInt(string name, int value) => SetFloat(name, value);

        public void SetColor(string name, Color value) => SetVector(name, value);

        public Color GetColor(string name) => Find(name, out Property p) ? (Color)p.value : new Color(0f, 0f, 0f, 0f);

        public void SetTexture(string name, Texture value)
        {
            Find(name, out Property p);
            p.texture = value;
            Store(name, p);
        }

        public Texture GetTexture(string name) => Find(name, out Property p) ? p.texture : null;

        public void SetTextureOffset(string name, Vector2 value)
        {
            Vector4 st = TextureScaleAndOffset(name);
            SetVector(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector4 st = TextureScaleAndOffset(name);
            return new Vector2(st.z, st.w);
        }

        private Vector4 TextureScaleAndOffset(string name) => Find(name + "_ST", out Property p) ? p.value : new Vector4(1f, 1f, 0f, 0f);

        private void SetVector(string name, Vector4 value)
        {
            Find(name, out Property p);
            p.value = value;
            Store(name, p);
        }

        private bool Find(string name, out Property property)
        {
            foreach (Property p in properties)
            {
                if (p.name == name)
                {
                    property = p;
                    return true;
                }
            }
            property = new Property { name = name };
            return false;
        }

        private void Store(string name, Property property)
        {
            int index = properties.FindIndex(p => p.name == name);
            if (index < 0)
            {
                properties.Add(property);
            }
            else
            {
                properties[index] = property;
            }
        }
    }
}
