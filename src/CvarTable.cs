using System.Collections.Generic;

/// <summary>
/// All CVars by name. IsCvarLoaded turns true once GameDataCenter has applied the saved values.
/// </summary>
public static class CvarTable
{
    public static Dictionary<string, CVar> watchVarTable = new Dictionary<string, CVar>();

    public static bool IsCvarLoaded = false;

    public static CVar GetWatchVar(string name)
    {
        CVar var = null;
        if (name != null)
        {
            watchVarTable.TryGetValue(name, out var);
        }
        return var;
    }

    public static void ShutDown()
    {
        watchVarTable.Clear();
        IsCvarLoaded = false;
    }
}
