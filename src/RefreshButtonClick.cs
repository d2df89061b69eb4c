/// <summary>
/// Refresh of the practice quests: 0 pays silver, 1 pays gold.
/// </summary>
public delegate void RefreshButtonClick(int type);
