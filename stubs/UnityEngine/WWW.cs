// Stand-in for UnityEngine's WWW and Caching: downloads file:// and http(s):// addresses in the background (HttpClient, so the standard HTTP proxy variables apply) and keeps versioned bundle downloads in a cache folder.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        static readonly HttpClient http = new HttpClient();

        readonly string address;
        readonly Task<byte[]> download;
        volatile string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        WWW(string url, byte[] postData, string cacheFile)
        {
            address = url;
            download = Task.Run(() => Fetch(url, postData, cacheFile));
        }

        async Task<byte[]> Fetch(string url, byte[] postData, string cacheFile)
        {
            try
            {
                if (cacheFile != null && File.Exists(cacheFile)) return File.ReadAllBytes(cacheFile);
                byte[] data;
                Uri uri = new Uri(url);
                if (uri.IsFile) data = File.ReadAllBytes(uri.LocalPath);
                else
                {
                    HttpResponseMessage reply = postData == null
                        ? await http.GetAsync(uri).ConfigureAwait(false)
                        : await http.PostAsync(uri, new ByteArrayContent(postData)).ConfigureAwait(false);
                    data = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!reply.IsSuccessStatusCode)
                    {
                        failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                        return data;
                    }
                }
                if (cacheFile != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                    File.WriteAllBytes(cacheFile, data);
                }
                return data;
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
                return new byte[0];
            }
        }

        public string url { get { return address; } }
        public bool isDone { get { return download.IsCompleted; } }
        /// <summary>
        /// In this stub, progress is only ever 0 or 1 and jumps to 1 when the background task
        /// completes, whereas Unity's WWW reports fractional progress while a download is under
        /// way.
        /// </summary>
        public float progress { get { return download.IsCompleted ? 1f : 0f; } }
        public string error { get { return download.IsCompleted ? failure : null; } }

        public byte[] bytes
        {
            get
            {
                if (!download.IsCompleted) { Debug.LogError("WWW is not ready downloading yet"); return new byte[0]; }
                return download.Result;
            }
        }

        public string text
        {
            get { return TextAsset.Decode(bytes); }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // Made once: after Unload it stays gone (== null), as the engine's does, so the bundle is loaded anew.
                if ((object)bundle != null || !download.IsCompleted || failure != null) return bundle;
                try { bundle = AssetBundle.FromBytes(download.Result, address); }
                catch (InvalidDataException e) { Debug.LogError("The asset bundle " + address + " can't be loaded: " + e.Message); }
                return bundle;
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, Caching.FileFor(url, version));
        }
    }

    public sealed class Caching
    {
        static string Folder { get { return Path.Combine(Application.temporaryCachePath, "AssetBundles"); } }

        internal static string FileFor(string url, int version)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(url));
            return Path.Combine(Folder, Convert.ToHexString(h, 0, 16) + "_" + version);
        }

        public static bool ready { get { return true; } }

        public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }

        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
