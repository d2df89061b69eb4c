using System;

/// <summary>
/// One CVar as it is kept in the save file.
/// </summary>
[Serializable]
public class CVarInfo
{
    public string name;
    public string value;
    public bool rom;
}
