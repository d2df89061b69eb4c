// Stand-in for UnityEngine's asset types (Material, Shader, Texture, Texture2D, TextAsset, AudioClip, Mesh, AnimationClip): plain holders of the values set on them, with no pixels, sound or geometry.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Shaders are part of the player; any name gives the one shader object of that name.
        public static Shader Find(string name)
        {
            Shader s;
            // A name already looked up gives the same object, and a stored entry that compares
            // equal to null is replaced; Unity's Shader.Find instead returns null for a name that
            // has no shader in the build.
            if (!shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader shaderValue;
        [SerializeField] Texture mainTextureValue;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { shaderValue = shader; }
        public Material(Material source)
        {
            shaderValue = source.shaderValue;
            mainTextureValue = source.mainTextureValue;
            renderQueue = source.renderQueue;
            foreach (var c in source.colors) colors[c.Key] = c.Value;
        }
        internal Material() { }

        public Shader shader
        {
            get { return shaderValue; }
            set { shaderValue = value; }
        }
        public Texture mainTexture
        {
            get { return mainTextureValue; }
            set { mainTextureValue = value; }
        }
        public int renderQueue { get; set; } = 2000;

        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }
        public void SetColor(string propertyName, Color c) { colors[propertyName] = c; }
    }

    public class Texture : Object
    {
        [SerializeField] internal int widthValue = 1, heightValue = 1;

        public virtual int width
        {
            get { return widthValue; }
            set { widthValue = value; }
        }
        public virtual int height
        {
            get { return heightValue; }
            set { heightValue = value; }
        }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }
        internal Texture2D() { }
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];

        public string text
        {
            get { return Decode(data); }
        }
        public byte[] bytes { get { return data; } }

        // UTF-8 unless a byte order mark says UTF-16; the mark is not part of the text.
        internal static string Decode(byte[] b)
        {
            using (StreamReader r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true))
                return r.ReadToEnd();
        }

        public override string ToString() { return text; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }



    public class Mesh : Object { }

    public class AnimationClip : Object
    {
        [SerializeField] float clipLength = 1f;

        public float length
        {
            get { return clipLength; }
            internal set { clipLength = value; }
        }
    }
}
