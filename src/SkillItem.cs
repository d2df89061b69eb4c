/*
 * Builds and refreshes the skill tab of a panel. It finds the tab's widgets under the given root
 * object, fills a table with pooled skill bars for the current player's skills, and shows equipped
 * skills in seven slot icons. The owner sets currentPlayer and then calls InitSkillItem, which
 * despawns old bars, resets the slot icons, spawns new bars and re-applies the equipped icons, in
 * that order. Slots 0–2 hold active skills, 3–5 passive skills and 6 the limit skill; EquipIcon,
 * SetIcon and the server-response handlers all rely on that layout. The bars and skillList arrays
 * share indices, and each bar's button sends that index back to the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One tab's pressed and unpressed visuals; type is compared with the integer value of a
/// TabItemEnum to decide which visual is active.
/// </summary>
[System.Serializable]
public class TabButton
{
	public GameObject press;
	public GameObject unpress;
	public int type;
}

public class SkillItem
{
	public GameObject skillPanel;
	public GameObject tableObj;
	public GameObject tabSkillItem;
	public UIPanel listPanel;
	public SkillBar [] bars;
	public Trough [] troughs;
	public SpawnPool pool;
	public PlayerData currentPlayer;
	public List<SkillInfo> skillList;
	public UITable tableJs;
	public SkillPanel skillPanelJs;
	private Transform skillBarTran;
	public SkillBar currentBar;
	public FrontWindows fw;

	/// <summary>
	/// current and pre hold the index into bars of the selected bar, with -1 meaning none;
	/// ClearSkillBar resets pre to -1 after restoring that bar's look.
	/// </summary>
	private int current = -1;
	private int pre = -1;

	/// <summary>
	/// Number of slot icons: three active, three passive and one limit, matching the index ranges
	/// used in SetSkillTroughs and EquipIcon.
	/// </summary>
	private int skillCount = 7;

	/// <summary>
	/// Only resolves child objects and slot icons; no bars exist until InitSkillItem runs with
	/// currentPlayer set.
	/// </summary>
	public SkillItem (GameObject tran)
	{
		skillPanel = tran;
		InitBase ();
	}

	public void InitBase ()
	{
		string path = "TabSkillItem/SkillTable/ListPanel/Table";
		tableObj = skillPanel.transform.FindChild (path).gameObject;
		tabSkillItem = skillPanel.transform.FindChild ("TabSkillItem").gameObject;
		tableJs = tableObj.GetComponent<UITableMdf> ();
		skillPanelJs = skillPanel.GetComponent<SkillPanel> ();
		listPanel = skillPanel.transform.FindChild ("TabSkillItem/SkillTable/ListPanel").GetComponent<UIPanel> ();
		skillList = new List<SkillInfo> ();
		
		InitSkillTrough ();
	}

	/// <summary>
	/// 设置存放装配技能的容器
	/// </summary>
	private void InitSkillTrough ()
	{
		troughs = new Trough[skillCount];
		for (int i = 0; i < skillCount; i++) {
			SetSkillTroughs (i);
		}
	}

	/// <summary>
	/// 设置技能装配container
	/// </summary>
	/// <param name="index">Index.</param>
	private void SetSkillTroughs (int index)
	{
		string str = string.Empty;
		// Worked example: index 4 selects PassiveSkill and Skill5, so the path ends in
		// PassiveSkill/SkillList/Skill5/Icon; index 6 maps to UniqueSkill/SkillList/Skill7/Icon.
		if (index < 3) {
			str = "ActivateSkill";
		} else if (index >= 3 && index < 6) {
			str = "PassiveSkill";
		} else {
			str = "UniqueSkill";
		}

		string path = string.Format ("TabSkillItem/SetSkill/{0}/SkillList/Skill{1}/Icon", str, index + 1);
		GameObject tmpIcon = skillPanel.transform.FindChild (path).gameObject;
		troughs [index] = new Trough ();

		troughs [index].icon = tmpIcon.GetComponent<UITexture> ();
	}

	/// <summary>
	/// 初始化技能列表
	/// </summary>
	public void InitSkillItem ()
	{
		// Order matters: ClearSkillBar despawns bars using the old skillList count before
		// CreateSkillBar replaces it, and SetSkillIcon must come after CreateSkillBar because it
		// takes icons from the new bars.
		ClearSkillBar ();
		ClearIcon ();
		CreateSkillBar ();

		SetSkillIcon ();
	}

	public void CreateSkillBar ()
	{
		// Returning here leaves pool null, so later ClearSkillBar calls do nothing.
		if (!PoolManager.Pools.TryGetValue ("SkillBarPool", out pool)) {
			Debugger.LogError ("can't find the Spawn Pool!");
			return;
		}
		// The pooled prefab's transform is both the spawn template and the source whose position,
		// rotation and scale are copied onto each spawned bar.
		skillBarTran = pool.prefabs ["SkillBar"].transform;

		// A null result is replaced by an empty list, since later calls that index skillList and
		// bars need a non-null list here.
		skillList = SkillManager.SetSkillInfoList (currentPlayer.skills);
		if (skillList == null) {
			skillList = new List<SkillInfo> ();
		}			
		bars = new SkillBar[skillList.Count];
		for (int i = 0; i < skillList.Count; i++) {
			GameObject tmp = pool.Spawn (skillBarTran).gameObject;
			UnGfx.CopyTransformPRS (tmp.transform, skillBarTran); 
			bars [i] = tmp.GetComponent<SkillBar> ();
			tableJs.children.Add (bars [i].objSkillBar.transform);
			skillPanelJs.SetUITexIcon (bars [i].txtIcon, skillList [i].icon);
			bars [i].btnBar.target = skillPanel;
			// The bar's button sends its index i to the panel root, and SkillPanel.ClickSkillBar
			// uses it to look up skillList[n] and bars[n].
			bars [i].btnBar.data = i;
			bars [i].info = skillList [i];

			// The pressed highlight starts hidden; SetCurrentBar raises it to 1 for the selected
			// bar.
			bars [i].press.alpha = 0;
			bars [i].lblDes.text = "技能等级" + skillList [i].level;
			bars [i].lblDes.MakePixelPerfect ();
			
			bars [i].lblName.text = skillList [i].skillName;
			bars [i].lblName.MakePixelPerfect ();
		}

		tableJs.Reposition ();
	}

	/// <summary>
	///点击装配器或者技能按钮时调用，主要为了改变选中item的状态为按下状态
	/// </summary>
	/// <param name="n">N.</param>
	public void SetCurrentBar (int n)
	{
		
		current = n;
		// Example: with pre 2 and n 5, bar 5 is shown pressed and bar 2 is hidden. If nothing was
		// selected or n equals pre, only bar n is shown pressed. In every case pre becomes n.
		if (pre != -1 && pre != current) {
			bars [current].press.alpha = 1;
			bars [pre].press.alpha = 0;
			pre = current;
		} else {
			bars [current].press.alpha = 1;
			pre = current;
		}
	}

	/// <summary>
	/// 清空装配器中的技能图标
	/// </summary>
	public void ClearIcon ()
	{
		// Every slot gets the empty-slot texture and id 0, and EquipIcon then overwrites the slots
		// of equipped skills.
		foreach (Trough temp in troughs) {
			skillPanelJs.SetUITexIcon (temp.icon, "UI/Picture/ui_skill_back_skill");
			temp.id = 0;
		}
	}

	/// <summary>
	/// 清空skillbar
	/// </summary>
	public void ClearSkillBar ()
	{
		// pool is set only by CreateSkillBar, so before the first build there is nothing to
		// despawn.
		if (pool == null) {
			return;
		}
		// Restores the selected bar's look before it goes back to the pool.
		if (pre != -1) {
			bars [pre].SetInitBack ();
			pre = -1;
		}
		// skillList.Count equals bars.Length here because CreateSkillBar sized bars from the same
		// list.
		for (int i = 0; i < skillList.Count; i++) {
			pool.Despawn (bars [i].objSkillBar.transform);
		}
		skillList.Clear ();
		tableJs.children.Clear ();
		bars = null;
	}
	


	/// <summary>
	///设置装配器的图标，为已装配的技能
	/// </summary>
	public void SetSkillIcon ()
	{
		// A zero id marks an empty slot and is skipped. The limit skill is applied in every case;
		// if no bar has its id, its slot keeps the empty texture.
		for (int i = 0; i < currentPlayer.activeSkills.Length; i++) {
			if (currentPlayer.activeSkills [i] != 0)
				EquipIcon (i, InitiativeOrPassiveEnum.Initiative);
		}
		for (int i = 0; i < currentPlayer.passiveSkills.Length; i++) {
			if (currentPlayer.passiveSkills [i] != 0)
				EquipIcon (i, InitiativeOrPassiveEnum.Passive);
		}
		EquipIcon (0, InitiativeOrPassiveEnum.Unique);
	}

	/// <summary>
	///装配技能，设置相应的图标
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="em">Em.</param>
	public void EquipIcon (int index, InitiativeOrPassiveEnum em)
	{
		// Maps kind and index to a slot: active i goes to slot i, passive i to slot i+3, and
		// Unique to slot 6. Example: passive index 1 writes passiveSkills[1] into slot 4.
		int tmpIndex = 0;
		if (em == InitiativeOrPassiveEnum.Initiative) {
			tmpIndex = index;
			troughs [tmpIndex].id = currentPlayer.activeSkills [index];
		} else if (em == InitiativeOrPassiveEnum.Passive) {
			tmpIndex = index + 3;
			troughs [tmpIndex].id = currentPlayer.passiveSkills [index];
		} else {
			tmpIndex = 6;
			troughs [tmpIndex].id = currentPlayer.limitSkill;
		}
		// The slot texture comes from the first bar whose skill id matches. If none matches, the
		// id is still recorded but the icon is left as it was.
		for (int i = 0; i < skillList.Count; i++) {
			if (skillList [i].id == troughs [tmpIndex].id) {
				skillPanelJs.SetUITexIcon (troughs [tmpIndex].icon, bars [i].info.icon);
				return;
			}
		}
	}

	/// <summary>
	///向装配器添加技能容器时调用，应更新对应装配容器的图标
	/// </summary>
	/// <param name="skills">Skills.</param>
	/// <param name="index">Index.</param>
	private void SetIcon (int[] skills, int index, int skillId)
	{
		// Searches only the first three entries of skills for the current bar's skill id. At the
		// first match it puts that bar's icon and skillId into slot i+index, where index is 0 for
		// active and 3 for passive.
		for (int i = 0; i < 3; i++) {
			if (skills [i] == currentBar.info.id) {
				skillPanelJs.SetUITexIcon (troughs [i + index].icon, currentBar.info.icon);
				troughs [i + index].id = skillId;
				break;
			}
		}
		
	}
	
	private void SetIcon (int limit, int skillId)
	{
		// Updates slot 6 only when the player's limit skill equals the current bar's skill id.
		if (limit == currentBar.info.id) {
			skillPanelJs.SetUITexIcon (troughs [6].icon, currentBar.info.icon);
			troughs [6].id = skillId;
		}
	}

	/// <summary>
	///从服务器收到装配技能操作的反馈
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetRspSkillIcon (int type, PlayerData data)
	{
		// Responses for a player other than the one shown are ignored.
		if (data.id != currentPlayer.id) {
			return;
		}
			
		if (fw != null) {
			fw.Close ();
		}
		// type 1 updates slots 0–2 from activeSkills, type 2 updates slots 3–5 from passiveSkills,
		// and type 3 updates slot 6. A slot changes only if currentPlayer's data already holds
		// currentBar's skill id.
		if (type == 1) {
			SetIcon (currentPlayer.activeSkills, 0, currentBar.info.id);
		} else if (type == 2) {
			SetIcon (currentPlayer.passiveSkills, 3, currentBar.info.id);
		} else if (type == 3) {
			SetIcon (currentPlayer.limitSkill, currentBar.info.id);
		}
	}

	/// <summary>
	///从服务器收到去除装配技能操作的反馈
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetRemoveSkillIcon (int index, PlayerData data)
	{
		if (data.id != currentPlayer.id) {
			return;
		}
		// -1 means there is no slot to clear; otherwise the slot gets the empty texture and id -1.
		if (index != -1) {
			skillPanelJs.SetUITexIcon (troughs [index].icon, "UI/Picture/ui_skill_back_skill");
			troughs [index].id = -1;
		}
	}
}
