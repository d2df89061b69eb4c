/*
 * Maps item quality, hero quality and the intelligence value to a display color, either as a
 * bracketed hex markup string or as a Unity Color. The intelligence bands are identical in the
 * three intelligence methods, and their results follow the same tier order in colors and
 * quilityColor.
 */
using UnityEngine;

public static class QualityColor
{
    /// <summary>
    /// Indexed by tier; GetPlayerColorStr and GetNameEncodeColor return entries 1 to 5, in the same
    /// tier order as quilityColor.
    /// </summary>
    public static string[] colors = new string[]{
            "[ffffff]",
            "[00ff00]",
            "[0088ff]",
            "[E91AFB]",
            "[EDAE2A]",
            "[FF4500]",
    };

    public static string[] nationColor = new string[] { 
        "[ffffff]",
        "[0A87DF]",
        "[3cc37f]",
        "[D45E11]",
    };

    static Vector4 green = new Vector4(0, 1, 0, 1);
    static Vector4 blue = new Vector4(0, 0.7f, 1, 1);
    static Vector4 purple = new Vector4(0.91f, 0.1f, 0.98f, 1);
    static Vector4 orange = new Vector4(0.93f, 0.69f, 0.17f, 1);
    static Vector4 darkYellow = new Vector4(1f, 0.2706f, 0f, 1);

    /// <summary>
    /// Index 0 is default(Color) with all components zero; 1 to 5 run from green to darkYellow, the
    /// Vector4 values converting implicitly to Color.
    /// </summary>
    public static Color[] quilityColor = new Color[]{
        new Color(),
        green,
        blue,
        purple,
        orange,
        darkYellow
    };

    public static Color GetEquipColor(QualityItem quality)
    {
        // Qualities without a case below return this default(Color), whose alpha is zero.
        Color color = new Color();
        switch (quality)
        {
            case QualityItem.Blue:
                color = blue;
                break;
            case QualityItem.Green:
                color = green;
                break;
            case QualityItem.Orange:
                color = orange;
                break;
            case QualityItem.Purple:
                color = purple;
                break;
        }
        return color;
    }

    public static Color GetPlayerColor(HeroQuality quality)
    {
        switch (quality)
        {
            case HeroQuality.Good:
                return green;
            case HeroQuality.Senior:
                return blue;
            case HeroQuality.Fame:
                return purple;
            case HeroQuality.Hero:
                return orange;
            case HeroQuality.Super:
                return darkYellow;
            default:
                // Unlisted qualities fall back to white here, unlike GetEquipColor.
                return Color.white;
        }
    }

    public static Color GetPlayerColor(float intelligence)
    {
        // Bands: below 1 green, 1 to under 1.2 blue, 1.2 to under 1.5 purple, 1.5 to under 1.9
        // orange, anything else, NaN included, darkYellow. Example: 1.35 gives purple.
        if (intelligence < 1.0f)
        {
            return green;
        }
        else if (intelligence >= 1f && intelligence < 1.2f)
        {
            return blue;
        }
        else if (intelligence >= 1.2f && intelligence < 1.5f)
        {
            return purple;
        }
        else if (intelligence >= 1.5f && intelligence < 1.9f)
        {
            return orange;
        }
        else
        {
            return darkYellow;
        }
    }
    public static string GetPlayerColorStr(float intelligence)
    {
        // Same bands as GetPlayerColor(float), returning the matching markup string: 1.35 gives
        // colors[3].
        if (intelligence < 1.0f)
        {
            return colors[1];
        }
        else if (intelligence >= 1f && intelligence < 1.2f)
        {
            return colors[2];
        }
        else if (intelligence >= 1.2f && intelligence < 1.5f)
        {
            return colors[3];
        }
        else if (intelligence >= 1.5f && intelligence < 1.9f)
        {
            return colors[4];
        }
        else
        {
            return colors[5];
        }
    }

    public static string GetNameEncodeColor(float intel)
    {
        // Unlike the other two, a NaN fails every test here, so index stays 0 and colors[0] is
        // returned.
        int index = 0;
        if (intel < 1)
        {
            index = 1;
        }
        else if (intel >= 1 && intel < 1.2f)
        {
            index = 2;
        }
        else if (intel >= 1.2f && intel < 1.5f)
        {
            index = 3;
        }
        else if (intel >= 1.5f && intel < 1.9f)
        {
            index = 4;
        }
        else if (intel >= 1.9f)
        {
            index = 5;
        }
        return colors[index];
    }
}
