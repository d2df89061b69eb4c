// Replacement for NGUI's NGUITools: helpers for activation, layers, sounds, colour symbols and widget upkeep.
using UnityEngine;

public static class NGUITools
{
    private static AudioSource mSource;

    /// <summary>
    /// Shows or hides the object. Showing one whose children are all hidden shows those children too
    /// (and so on down), as objects saved with the older per-object active state expect.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (state)
            Activate(go.transform);
        else
            go.SetActive(false);
    }

    private static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i)
            if (t.GetChild(i).gameObject.activeSelf)
                return;
        for (int i = 0; i < t.childCount; ++i)
            Activate(t.GetChild(i));
    }

    /// <summary>The component T on the object or on the nearest parent that has one.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        T comp = go.GetComponent<T>();
        Transform t = go.transform.parent;
        while (t != null && comp == null)
        {
            comp = t.gameObject.GetComponent<T>();
            t = t.parent;
        }
        return comp;
    }

    /// <summary>Puts the object and everything below it on the layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; ++i)
            SetLayer(t.GetChild(i).gameObject, layer);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        if (clip == null || volume <= 0.01f)
            return null;
        if (mSource == null)
        {
            GameObject go = new GameObject("NGUI Sound");
            Object.DontDestroyOnLoad(go);
            mSource = go.AddComponent<AudioSource>();
        }
        mSource.pitch = pitch;
        mSource.PlayOneShot(clip, volume);
        return mSource;
    }

    /// <summary>Marks every widget under the node as changed, so its panel draws it again.</summary>
    public static void MaskAsChanaged(GameObject go)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
            w.MarkAsChanged();
    }

    public static void MaskAsChanaged(Transform t)
    {
        MaskAsChanaged(t.gameObject);
    }

    /// <summary>Takes every widget under the object off its old panel and puts it on the panel above it now.</summary>
    public static void ResetParent(GameObject go)
    {
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
        {
            if (w.mPanel != null)
                w.mPanel.RemoveWidget(w);
            w.CreatePanel();
        }
    }

    /// <summary>"RRGGBB" of the colour.</summary>
    public static string EncodeColor(Color c)
    {
        int r = Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255f);
        int g = Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255f);
        int b = Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255f);
        return ((r << 16) | (g << 8) | b).ToString("X6");
    }

    /// <summary>The colour written as six hex digits at offset.</summary>
    public static Color ParseColor(string text, int offset)
    {
        int r = (HexDigit(text[offset]) << 4) | HexDigit(text[offset + 1]);
        int g = (HexDigit(text[offset + 2]) << 4) | HexDigit(text[offset + 3]);
        int b = (HexDigit(text[offset + 4]) << 4) | HexDigit(text[offset + 5]);
        float f = 1f / 255f;
        return new Color(f * r, f * g, f * b);
    }

    /// <summary>The text without its [RRGGBB] and [-] colour symbols.</summary>
    public static string StripSymbols(string text)
    {
        if (text == null)
            return null;
        for (int i = 0; i < text.Length; )
        {
            if (text[i] == '[')
            {
                int n = ParseSymbol(text, i);
                if (n > 0)
                {
                    text = text.Remove(i, n);
                    continue;
                }
            }
            ++i;
        }
        return text;
    }

    /// <summary>Length of the colour symbol at index ([-] is 3, [RRGGBB] is 8), or 0 when there is none.</summary>
    internal static int ParseSymbol(string text, int index)
    {
        int length = text.Length;
        if (index + 2 < length && text[index] == '[' && text[index + 1] == '-' && text[index + 2] == ']')
            return 3;
        if (index + 7 < length && text[index] == '[' && text[index + 7] == ']')
        {
            for (int i = index + 1; i < index + 7; ++i)
                if (HexToDecimal(text[i]) < 0)
                    return 0;
            return 8;
        }
        return 0;
    }

    private static int HexDigit(char ch)
    {
        int v = HexToDecimal(ch);
        return v < 0 ? 0xF : v;
    }

    private static int HexToDecimal(char ch)
    {
        if (ch >= '0' && ch <= '9') return ch - '0';
        if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
        if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
        return -1;
    }
}
