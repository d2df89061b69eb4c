/*
 * Shows which features a character level unlocks. Start loads the two config tables, then lists
 * the unlock texts for `level`: each id in that level's experience entry is looked up in the
 * can-do table. `level` must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UpgradeUI : UIBase
{
	public UILabel lblLevel;
	public UILabel lblLeft;
	public UILabel lblRight;

	/// <summary>
	/// 等级
	/// </summary>
	public int level;

	// 配置表
	private Dictionary<int, UpgradeCanDo> candoTable;
	private Dictionary<int, UpgradeExperience> experienceTable;

	/// <summary>
	/// Both tables come from the same TableMgr singleton and must be loaded before InitView indexes
	/// them.
	/// </summary>
	private void InitBase()
	{
		candoTable = TableMgr.Instance.GetConfig<UpgradeCanDo>();
		experienceTable = TableMgr.Instance.GetConfig<UpgradeExperience>();
	}

	void Start()
	{
		base.Start();
		InitBase();
		InitView();
	}

	void InitView()
	{
		lblLevel.text = string.Format("角色等级升级到 [00ff00]{0}[-] 级", level);

		StringBuilder left = new StringBuilder();
		StringBuilder right = new StringBuilder();

		// Cleared first so that an empty column shows nothing.
		lblLeft.text = string.Empty;
		lblRight.text = string.Empty;

		// The first 12 ids go to the left label and the rest to the right. For example, 15 ids
		// give 12 left and 3 right. A missing level or id throws KeyNotFoundException.
		for (int i = 0; i < experienceTable[level].content.Length; i++)
		{
			if (i < 12)
			{
				left.Append(candoTable[experienceTable[level].content[i]].content);
				left.Append("\n");

				lblLeft.text = left.ToString();
			}
			else
			{
				right.Append(candoTable[experienceTable[level].content[i]].content);
				right.Append("\n");

				lblRight.text = right.ToString();
			}
			
		}
	}

	void CloseWindows()
	{
		Close();
	}
}
