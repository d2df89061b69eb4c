/// <summary>
/// 背包数据初始化完成.
/// </summary>
public delegate void OnInitPackOver();

/// <summary>
/// 使用物品时选好了武将.
/// </summary>
public delegate void OnPlayerSelectOver(int playerId);

/// <summary>
/// 点击宝石合成按钮.
/// </summary>
public delegate void ClickMergeEvent();
