// Stand-in for UnityEngine's AssetBundle. A bundle file here is either a zip whose entries are its assets (named by file name without extension; the entry "main.*" or else the first one is mainAsset) or one plain file that is the only asset. An entry or file is a view (.prefab, or XML starting with <GameObject) → GameObject template; .png/.jpg/.tga → blank Texture2D; .ogg/.wav/.mp3 → blank AudioClip; anything else → TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();
        Object main;

        public Object mainAsset { get { return main; } }

        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            AssetBundle b = new AssetBundle();
            b.name = Path.GetFileNameWithoutExtension(new Uri(source, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(source).AbsolutePath : source);
            bool zip = data.Length >= 4 && data[0] == 'P' && data[1] == 'K' && data[2] == 3 && data[3] == 4;
            if (zip)
            {
                using (ZipArchive z = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in z.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        MemoryStream m = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(m);
                        Object o = Asset(m.ToArray(), e.Name, Path.GetFileNameWithoutExtension(e.Name));
                        b.assets.Add(o);
                        if (b.main == null && Path.GetFileNameWithoutExtension(e.Name) == "main") b.main = o;
                    }
                }
                if (b.main == null && b.assets.Count > 0) b.main = b.assets[0];
            }
            else
            {
                b.main = Asset(data, b.name + Path.GetExtension(source), b.name);
                b.assets.Add(b.main);
            }
            return b;
        }

        static Object Asset(byte[] data, string fileName, string assetName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            string head = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 256)).TrimStart('\uFEFF', ' ', '\r', '\n', '\t');
            if (ext == ".prefab" || head.StartsWith("<GameObject"))
            {
                GameObject template = Views.LoadText(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'), assetName);
                if (template != null) return template;
            }
            Object o;
            if (ext == ".png" || ext == ".jpg" || ext == ".tga") o = new Texture2D();
            else if (ext == ".ogg" || ext == ".wav" || ext == ".mp3") o = new AudioClip();
            else o = new TextAsset { data = data };
            o.name = assetName;
            return o;
        }

        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type)
        {
            foreach (Object o in assets)
                if (o != null && string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(o)) return o;
            return null;
        }
        public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest(Load(name, type)); }

        // Unload(true) also destroys the assets loaded from the bundle.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in assets) DestroyImmediate(o, true);
            assets.Clear();
            main = null;
            DestroyImmediate(this, true);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object loaded;

        internal AssetBundleRequest(Object asset)
        {
            loaded = asset;
            Finish();
        }

        public Object asset { get { return loaded; } }
    }
}
