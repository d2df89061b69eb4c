using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raised once when a screen closes.
/// </summary>
public delegate void OnUIClose(UIBase ui);

/// <summary>
/// Base of every screen. CreateUI instantiates the screen's view from Resources and returns its
/// component; Close raises OnUIClosed once and destroys the screen. Open screens are kept in a
/// list; unless beKeepZ is set, a screen is moved zDistance nearer for each one opened before it.
/// With beMaskWin a full-screen mask (maskWin) is put under the screen; a click on it closes the
/// screen unless the screen points maskWin at another function.
/// </summary>
public class UIBase : MonoBehaviour
{
    private const string uiRootTag = "UIRoot";
    private const string maskPath = "Prefabs/UI/UIMask";
    private const float zDistance = 10f;

    private static List<UIBase> uiList = new List<UIBase>();

    public OnUIClose OnUIClosed = delegate(UIBase ui) { };

    [System.NonSerialized]
    public bool beInit = false;

    [System.NonSerialized]
    public bool beClose = false;

    public bool beKeepZ = false;

    public bool beMaskWin = false;

    [System.NonSerialized]
    public UIButtonMessage maskWin;

    public static T CreateUI<T>(string path) where T : UIBase
    {
        return CreateUI<T>(path, true);
    }

    /// <summary>
    /// With attach set the screen is put under the UI root of the scene (tag UIRoot, child
    /// "Center" when there is one); otherwise it stays where its view places it.
    /// </summary>
    public static T CreateUI<T>(string path, bool attach) where T : UIBase
    {
        GameObject go = UnGfx.CreateGameObjectFromPrefab(path);
        if (go == null)
        {
            return null;
        }

        if (attach)
        {
            Transform root = GetUIRoot();
            if (root != null)
            {
                UnGfx.Attach(root, go.transform);
            }
        }

        T ui = go.GetComponent<T>();
        if (ui == null)
        {
            Debugger.LogError("UI {0} has no component {1}", path, typeof(T).Name);
            Object.Destroy(go);
            return null;
        }
        uiList.Add(ui);
        return ui;
    }

    private static Transform GetUIRoot()
    {
        GameObject root = GameObject.FindGameObjectWithTag(uiRootTag);
        if (root == null)
        {
            return null;
        }
        Transform center = root.transform.Find("Center");
        return center != null ? center : root.transform;
    }

    protected virtual void Start()
    {
        if (beMaskWin)
        {
            CreateMask();
        }
        if (!beKeepZ)
        {
            SetZ();
        }
        Init();
    }

    protected virtual void Init()
    {
        beInit = true;
    }

    protected virtual void OnDestroy()
    {
        RemoveFromList();
    }

    public virtual void Close()
    {
        if (!beClose)
        {
            beClose = true;
            OnUIClosed(this);
            RemoveFromList();
            Object.Destroy(gameObject);
        }
    }

    public void RemoveFromList()
    {
        uiList.Remove(this);
    }

    private void SetZ()
    {
        int index = uiList.IndexOf(this);
        if (index < 0)
        {
            return;
        }
        Vector3 pos = transform.localPosition;
        pos.z -= index * zDistance;
        transform.localPosition = pos;
    }

    private void CreateMask()
    {
        GameObject mask = UnGfx.CreateGameObjectFromPrefab(maskPath);
        if (mask == null)
        {
            return;
        }
        UnGfx.Attach(transform, mask.transform);
        maskWin = UnGfx.GetSafeComponent<UIButtonMessage>(mask);
        maskWin.target = gameObject;
        maskWin.functionName = "Close";
    }

    #region icons and colours
    public void SetUITexIcon(UITexture tex, string iconPath)
    {
        // A dynamic material is dropped first; the texture then goes on the widget's own copy of
        // the material, so other widgets sharing it keep theirs.
        if (tex.hasDynamicMaterial)
        {
            tex.material = null;
        }
        Material ownMaterial = new Material(tex.material);
        tex.material = ownMaterial;
        SetIcon(ownMaterial, iconPath);
    }

    /// <summary>
    /// Puts the texture at iconPath (a Resources path; an extension and back slashes are allowed)
    /// on the material; a missing texture is logged and the material keeps its own.
    /// </summary>
    public void SetIcon(Material source, string iconPath)
    {
        if (source == null || string.IsNullOrEmpty(iconPath))
        {
            return;
        }
        string path = iconPath;
        if (System.IO.Path.HasExtension(path))
        {
            path = System.IO.Path.GetDirectoryName(path) + "/" + System.IO.Path.GetFileNameWithoutExtension(path);
        }
        path = path.Replace('\\', '/');

        Texture icon = UnGfx.Load(path, typeof(Texture)) as Texture;
        if (!icon)
        {
            Debugger.LogError("Texture {0} does not exists!!!!", path);
            return;
        }
        source.mainTexture = icon;
    }

    public void SetGrayColor(UIWidget widget)
    {
        widget.color = Color.gray;
    }

    public void SetSpriteColor(UIWidget widget, Color color)
    {
        widget.color = color;
    }

    public void SetGrayShader(Material mat)
    {
        mat.shader = Shader.Find("Unlit/Transparent Gray");
    }

    public void SetTransparentColored(Material mat)
    {
        mat.shader = Shader.Find("Unlit/Transparent Colored");
    }
    #endregion
}
