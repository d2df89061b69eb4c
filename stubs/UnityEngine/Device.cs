// Stand-in for UnityEngine's AndroidJavaClass/AndroidJavaObject: the device answers each Call/Get by its name from key=value lines in device.txt (persistentDataPath); unknown names give the default. As the activity does, it calls the game back on its World object at the next frame: ExchangeSigSuccess after ExchangeSig, PayGameServiceFailure (the text set in device.txt) after the pay screen, which never pays, and OnQuitClick on the back key.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Calls that would start a payment on the device: logged, and no success ever comes back.
        static readonly HashSet<string> PayCalls = new HashSet<string> { "ShowApplyPayUI" };
        // The message the activity sends the game after a call.
        static readonly Dictionary<string, string> CallBacks = new Dictionary<string, string>
        {
            { "ExchangeSig", "ExchangeSigSuccess" }, { "ShowApplyPayUI", "PayGameServiceFailure" }
        };

        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        internal static Dictionary<string, string> Settings()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            string file = Path.Combine(Application.persistentDataPath, "device.txt");
            if (!File.Exists(file)) return d;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int eq = line.IndexOf('=');
                if (eq > 0) d[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return d;
        }

        internal static T Answer<T>(string name)
        {
            string v;
            if (!Settings().TryGetValue(name, out v)) return default(T);
            Type t = typeof(T);
            try
            {
                if (t == typeof(string)) return (T)(object)v;
                if (t == typeof(byte[])) return (T)(object)Convert.FromHexString(v);
                if (t == typeof(bool)) return (T)(object)(v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase));
                if (t.IsPrimitive) return (T)Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { Debug.LogError("device.txt: " + name + "=" + v + " is not a " + t.Name); }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            if (PayCalls.Contains(methodName)) Debug.Log("Device: " + methodName + " opened; no payment is made here.");
            else Debug.Log("Device: " + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => Convert.ToString(a))) + ")");
            string callBack;
            if (CallBacks.TryGetValue(methodName, out callBack)) Device.Send(callBack, Answer<string>(callBack));
        }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T Get<T>(string fieldName) { return Answer<T>(fieldName); }

        // A static field holding a Java object (e.g. UnityPlayer.currentActivity) is the device itself.
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            return Answer<T>(fieldName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // The activity's messages to the game (UnitySendMessage to the object named "World"), delivered at the next frame.
    public static class Device
    {
        static readonly List<KeyValuePair<string, string>> queued = new List<KeyValuePair<string, string>>();

        // The back key: the activity asks the game whether to quit.
        public static void Back() { Send("OnQuitClick", ""); }

        internal static void Send(string method, string arg) { queued.Add(new KeyValuePair<string, string>(method, arg)); }

        internal static void Deliver()
        {
            KeyValuePair<string, string>[] now = queued.ToArray();
            queued.Clear();
            foreach (KeyValuePair<string, string> m in now)
            {
                GameObject world = GameObject.Find("World");
                if (world != null) world.SendMessage(m.Key, m.Value, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Reset() { queued.Clear(); }
    }
}
