/*
 * Turns a skill id into a flat SkillInfo by joining two config tables. The SkillDetail row for
 * that id holds the level-specific numbers. The SkillBase row named by its baseId holds the shared
 * name, type, cooldown, effects and text. SetSkillInfoList applies the same lookup to each id in
 * order.
 */
using System.Collections.Generic;

/// <summary>
/// package by SkillInfo.
/// </summary>
public class SkillInfo
{
    public int id;  
    public int baseId;
    public int level;
    public float multipleOfAttack;  
    public int additionalDamage;      
    public string skillName;       
    public int attactType;         
    public int skillType;          
    public int initiativeOrPassive;
    public int round;               
    public int attackEffect;        
    public float additionalRate;   
    public string description;      
    public string icon;         
    public string attackEffects;        
    public string sufferEffects;   
}

public class SkillManager
{
    /// <summary>
    /// package skillsLilst.
    /// </summary>
    /// <param name="skills"></param>
    public static List<SkillInfo> SetSkillInfoList(List<int> skills)
    {
        List<SkillInfo> skillList = new List<SkillInfo>();

        // The result keeps input order and duplicates. Each id goes through GetSkillInfo, so a
        // single unknown id throws.
        foreach (int id in skills)
            skillList.Add(GetSkillInfo(id));

        return skillList;
    }

    /// <summary>
    /// package skillInfo with the packaging of SkillInfo
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static SkillInfo GetSkillInfo(int skillID)
    {

        // Both tables are fetched again on every call.
        var tabSkToSkDe = TableMgr.Instance.GetConfig<SkillDetail>();

        var tabSkDe = TableMgr.Instance.GetConfig<SkillBase>();

        // skillID must be a key of SkillDetail and its baseId a key of SkillBase; otherwise the
        // dictionary indexer throws KeyNotFoundException.
        SkillDetail skonfig = tabSkToSkDe[skillID];

        SkillBase sdConfig = tabSkDe[skonfig.baseId];

        return new SkillInfo
        {
            id = skonfig.id,
            baseId = skonfig.baseId,
            level = skonfig.level,
            multipleOfAttack = skonfig.multipleOfAttack,
            additionalDamage = skonfig.additionalDamage,

            skillName = sdConfig.skillName,
            attactType = sdConfig.attactType,
            skillType = sdConfig.skillType,
            initiativeOrPassive = sdConfig.initiativeOrPassive,
            round = sdConfig.round,
            attackEffect = sdConfig.attactEffect,
            additionalRate = sdConfig.additionalRate,
            description = sdConfig.description,
            icon = sdConfig.icon,
            attackEffects = sdConfig.attackEffects,
            sufferEffects = sdConfig.sufferEffects
        };
    }
}
