/// <summary>
/// 武将升级.
/// </summary>
public delegate void OnLevelUp(int id, int lv);

/// <summary>
/// 武力值变化.
/// </summary>
public delegate void OnFCValueChanged(int value);
