// Stand-in for UnityEngine's Application: level names and loads (a scene switch at the next frame), paths from EngineHost settings, platform facts, Quit, and the genuine check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese = 6 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public sealed class Application
    {
        // Scenes are not written; only their names and indices are kept. Names not in the list are appended.
        static readonly List<string> levels = new List<string> { "Login", "RegionalMap", "FightingZone", "Dungeon" };
        static string levelName = "Login";
        static int levelIndex;

        public static string loadedLevelName { get { return levelName; } }
        public static int loadedLevel { get { return levelIndex; } }

        internal static void SetLoadedLevel(string name, int index)
        {
            levelName = name;
            levelIndex = index;
        }

        internal static void ResetState()
        {
            levelName = "Login";
            levelIndex = 0;
            targetFrameRate = -1;
            runInBackground = false;
        }

        static int IndexOf(string name)
        {
            int i = levels.IndexOf(name);
            if (i < 0) { levels.Add(name); i = levels.Count - 1; }
            return i;
        }

        static string NameOf(int index)
        {
            if (index < 0 || index >= levels.Count) { Debug.LogError("Level " + index + " is not in the list of levels."); return null; }
            return levels[index];
        }

        static AsyncOperation Load(string name, int index, bool additive)
        {
            if (name == null) return null;
            return EngineLoop.RequestLevel(name, index, additive);
        }

        /// <summary>
        /// Where Unity logs an error and loads nothing for a scene name it does not know, IndexOf
        /// here gives that name a new index and the load is still requested.
        /// </summary>
        public static void LoadLevel(string name) { Load(name, IndexOf(name), false); }
        public static void LoadLevel(int index) { Load(NameOf(index), index, false); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return Load(levelName, IndexOf(levelName), false); }
        public static AsyncOperation LoadLevelAsync(int index) { return Load(NameOf(index), index, false); }
        public static void LoadLevelAdditive(string name) { Load(name, IndexOf(name), true); }
        public static void LoadLevelAdditive(int index) { Load(NameOf(index), index, true); }

        public static string persistentDataPath
        {
            get
            {
                string p = EngineHost.PersistentDataPath;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                string p = EngineHost.TemporaryCachePath;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return EngineHost.DataPath; } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Fixed answers: isPlaying is always true, the version string never changes, and platform,
        /// system language and reachability always read Android, Chinese and LAN, where Unity
        /// reports the running build and device.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string unityVersion { get { return "4.3.4f1"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Chinese; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>
        /// Only writes the URL to the log, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            if (EngineLoop.quitRequested) return;
            EngineLoop.quitRequested = true;
            EngineLoop.SendQuit();
        }

        // The build writes the SHA-256 of Assembly-CSharp.dll into Assembly-CSharp.dll.genuine beside it
        // (Genuine.targets); the game is genuine when the loaded assembly file still has that hash.
        public static bool genuineCheckAvailable { get { return true; } }

        public static bool genuine
        {
            get
            {
                Assembly game = EngineHost.GameAssembly();
                if (game == null || string.IsNullOrEmpty(game.Location)) return false;
                string record = game.Location + ".genuine";
                if (!File.Exists(game.Location) || !File.Exists(record)) return false;
                string expected = File.ReadAllText(record).Trim();
                string actual;
                using (SHA256 sha = SHA256.Create())
                using (FileStream fs = File.OpenRead(game.Location))
                    actual = Convert.ToHexString(sha.ComputeHash(fs));
                return string.Equals(expected, actual, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    // Progress of Application.LoadLevelAsync: done once the level has switched at the end of a frame.
    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : 0f; } }

        internal void Finish() { done = true; }
    }
}
