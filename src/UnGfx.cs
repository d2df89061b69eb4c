using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Helpers for resources, transforms and models used all over the game.
/// </summary>
public static class UnGfx
{
    private const string trailNode = "Trail";

    #region resources
    /// <summary>
    /// Loads from Resources; a missing resource is logged and gives null.
    /// </summary>
    public static Object Load(string path)
    {
        return Load(path, typeof(Object));
    }

    public static Object Load(string path, Type type)
    {
        Object o = Resources.Load(path, type);
        if (o == null)
        {
            Debugger.LogError("Resource {0} does not exist", path);
        }
        return o;
    }

    /// <summary>
    /// Instantiates the prefab at path; the copy keeps the engine's "(Clone)" name.
    /// </summary>
    public static GameObject CreateGameObjectFromPrefab(string path)
    {
        GameObject prefab = Load(path, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        return Object.Instantiate(prefab) as GameObject;
    }

    /// <summary>
    /// Makes a copy of template with a copy of model as its child: the template carries the
    /// game's components, the model the look. The copy of template is returned.
    /// </summary>
    public static GameObject CreateGemini(GameObject template, GameObject model)
    {
        GameObject obj = Object.Instantiate(template) as GameObject;
        if (model != null)
        {
            GameObject look = Object.Instantiate(model) as GameObject;
            look.name = model.name;
            Attach(obj.transform, look.transform);
        }
        return obj;
    }

    /// <summary>
    /// "Prefabs/Role/hero01.unity3d" gives "hero01".
    /// </summary>
    public static string GetFileName(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return string.Empty;
        }
        return System.IO.Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
    }

    /// <summary>
    /// "Android", "IOS" or "Win"; DownLoad names its file list after it.
    /// </summary>
    public static string GetOS()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "IOS";
            default:
                return "Win";
        }
    }
    #endregion

    #region components and transforms
    public static T GetSafeComponent<T>(GameObject go) where T : Component
    {
        T t = go.GetComponent<T>();
        if (t == null)
        {
            t = go.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// Puts child under parent keeping the local position, rotation and scale it had, and moves
    /// it to the parent's layer.
    /// </summary>
    public static void Attach(this Transform parent, Transform child)
    {
        Vector3 pos = child.localPosition;
        Quaternion rot = child.localRotation;
        Vector3 scale = child.localScale;
        child.parent = parent;
        child.localPosition = pos;
        child.localRotation = rot;
        child.localScale = scale;
        if (parent != null)
        {
            SetLayer(child, parent.gameObject.layer);
        }
    }

    private static void SetLayer(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        foreach (Transform c in t)
        {
            SetLayer(c, layer);
        }
    }

    /// <summary>
    /// The first node named name below root (root included), searched depth-first; null when none.
    /// </summary>
    public static Transform FindNode(Transform root, string name)
    {
        if (root == null)
        {
            return null;
        }
        if (root.name == name)
        {
            return root;
        }
        foreach (Transform child in root)
        {
            Transform t = FindNode(child, name);
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives dst the local position, rotation and scale of src.
    /// </summary>
    public static void CopyTransformPRS(this Transform dst, Transform src)
    {
        dst.localPosition = src.localPosition;
        dst.localRotation = src.localRotation;
        dst.localScale = src.localScale;
    }

    public static T GetMapValue<T>(this Dictionary<int, T> map, int key)
    {
        T value = default(T);
        if (map == null || !map.TryGetValue(key, out value))
        {
            Debugger.LogWarning("Key {0} is not in the {1} map", key, typeof(T).Name);
        }
        return value;
    }
    #endregion

    #region model effects
    /// <summary>
    /// Sets the shader and render queue of every material under go.
    /// </summary>
    public static void SetRenderQueue(GameObject go, string shaderName, int queue)
    {
        Shader shader = Shader.Find(shaderName);
        foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
        {
            foreach (Material m in r.materials)
            {
                if (m == null)
                {
                    continue;
                }
                m.shader = shader;
                m.renderQueue = queue;
            }
        }
    }

    /// <summary>
    /// Restarts the weapon trail (the child named "Trail") so no streak is left from the old spot.
    /// </summary>
    public static void ClearTrail(Transform role)
    {
        Transform trail = FindNode(role, trailNode);
        if (trail != null && trail.gameObject.activeSelf)
        {
            trail.gameObject.SetActive(false);
            trail.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the weapon trail (the child named "Trail").
    /// </summary>
    public static void DeActiveTrail(Transform role)
    {
        Transform trail = FindNode(role, trailNode);
        if (trail != null)
        {
            trail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops every particle effect of a model shown in a screen.
    /// </summary>
    public static void DisableRoleParticle(Transform role)
    {
        foreach (ParticleSystem ps in role.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop();
            ps.Clear();
        }
        foreach (ParticleEmitter pe in role.GetComponentsInChildren<ParticleEmitter>())
        {
            pe.emit = false;
            pe.ClearParticles();
        }
    }

    /// <summary>
    /// Hides a node without deactivating it: its renderers and colliders are switched off.
    /// </summary>
    public static void FastHide(Transform node)
    {
        foreach (Renderer r in node.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
        foreach (Collider c in node.GetComponentsInChildren<Collider>())
        {
            c.enabled = false;
        }
    }
    #endregion

    #region debug
    public static string BytesToHexString(byte[] bytes)
    {
        if (bytes == null)
        {
            return string.Empty;
        }
        StringBuilder sb = new StringBuilder(bytes.Length * 2);
        foreach (byte b in bytes)
        {
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Logs msg as an error when o is null.
    /// </summary>
    public static void Assert(object o, string msg)
    {
        if (o == null)
        {
            Debugger.LogError("Assert failed: " + msg);
        }
    }

    /// <summary>
    /// Returns the memory in use, to be passed to ProfileMemoryEnd.
    /// </summary>
    public static long ProfileMemoryBegin()
    {
        return GC.GetTotalMemory(true);
    }

    /// <summary>
    /// Logs how much memory was freed (or taken) since ProfileMemoryBegin.
    /// </summary>
    public static void ProfileMemoryEnd(string name, long begin)
    {
        long end = GC.GetTotalMemory(true);
        Debugger.Log("{0}: memory {1} KBytes -> {2} KBytes, freed {3} KBytes", name, begin / 1024, end / 1024, (begin - end) / 1024);
    }
    #endregion
}
