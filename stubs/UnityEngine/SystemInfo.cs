// Stand-in for UnityEngine's SystemInfo and Handheld: device facts of this machine (a stable device id kept in persistentDataPath) and a vibrate that only logs.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 0; } }

        // Made once per data folder and kept, as a device's id stays the same between runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                string made = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
                File.WriteAllText(file, made);
                return made;
            }
        }
    }

    public sealed class Handheld
    {
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }
}
