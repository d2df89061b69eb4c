using System;
using System.Globalization;

/// <summary>
/// A named setting kept as a string and read as bool, int, float or string. Every CVar is listed
/// in CvarTable.watchVarTable, where the console's set command changes it and GameDataCenter saves
/// it. rom marks a value the console may not change.
/// </summary>
public class CVar
{
    public string name;
    public bool rom;
    private string value = string.Empty;

    private CVar(string name, string value, bool rom)
    {
        this.name = name;
        this.value = value ?? string.Empty;
        this.rom = rom;
    }

    public string StrValue
    {
        get { return value; }
        set { this.value = value ?? string.Empty; }
    }

    /// <summary>
    /// "1", any other non-zero number or "true" read as true.
    /// </summary>
    public bool Boolean
    {
        get
        {
            bool b;
            if (bool.TryParse(value, out b))
            {
                return b;
            }
            return Floating != 0f;
        }
        set { this.value = value ? "1" : "0"; }
    }

    public int Integer
    {
        get
        {
            int i;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i;
            }
            bool b;
            if (bool.TryParse(value, out b))
            {
                return b ? 1 : 0;
            }
            return (int)Floating;
        }
        set { this.value = value.ToString(CultureInfo.InvariantCulture); }
    }

    public float Floating
    {
        get
        {
            float f;
            if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                return f;
            }
            bool b;
            if (bool.TryParse(value, out b))
            {
                return b ? 1f : 0f;
            }
            return 0f;
        }
        set { this.value = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// The CVar of this name, or null when none was made.
    /// </summary>
    public static CVar GetCvar(string name)
    {
        CVar var = CvarTable.GetWatchVar(name);
        if (var == null)
        {
            Debugger.LogWarning("Cvar {0} does not exist", name);
        }
        return var;
    }

    /// <summary>
    /// The CVar of this name; made with the default value when there is none yet. An existing
    /// CVar keeps its value.
    /// </summary>
    public static CVar GetSafeCvar(string name, string defValue, bool rom)
    {
        CVar var = CvarTable.GetWatchVar(name);
        if (var == null)
        {
            var = new CVar(name, defValue, rom);
            CvarTable.watchVarTable[name] = var;
        }
        return var;
    }

    public static CVar GetSafeCvar(string name, string defValue)
    {
        return GetSafeCvar(name, defValue, false);
    }

    public static CVar GetSafeCvar(string name, bool defValue, bool rom)
    {
        return GetSafeCvar(name, defValue ? "1" : "0", rom);
    }

    public static CVar GetSafeCvar(string name, bool defValue)
    {
        return GetSafeCvar(name, defValue, false);
    }

    public static CVar GetSafeCvar(string name, int defValue, bool rom)
    {
        return GetSafeCvar(name, defValue.ToString(CultureInfo.InvariantCulture), rom);
    }

    public static CVar GetSafeCvar(string name, int defValue)
    {
        return GetSafeCvar(name, defValue, false);
    }
}
