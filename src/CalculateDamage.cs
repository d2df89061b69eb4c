/*
 * Fills in the damage numbers for one combat step. SetCombatData looks up the skill (none for id
 * 0) and runs Attack on each hurt entry. Attack rolls a hit, picks the formula by skill kind, may
 * apply the skill's hurt effect, and rolls a counter-attack. All three formulas reduce a base
 * value by defence through an arctangent curve around a level-derived number and scale it by a
 * random 0.9 to 1.1 factor. Crit multiplies by criDamage and ignore skips the defence term; both
 * flags are OR-ed into the step's powerUp.
 */
using System.Runtime.CompilerServices;
using System;
using UnityEngine;

/**
 * 计算战斗伤害模块
 */
public class CalculateDamage
{
    public static CalculateDamage Instance
    {
        get;
        private set;
    }

    public CalculateDamage()
    {
        Instance = this;
    }

    /// <summary>
    /// Both fields are set by SetCombatData and read by the helpers, so the helpers only give
    /// meaningful results during that call.
    /// </summary>
    private SkillInfo skillInfo;
    private CombatData cbData;

    /**
    * 传入战斗数据，进行战斗伤害计算
   */
    public void SetCombatData(CombatData combatData)
    {
        // Skill id 0 means a plain attack, and that selects CalculateHitDamage.
        if (combatData.skillID == 0)
        {
            skillInfo = null;
        }
        else
        {
            skillInfo = SkillManager.GetSkillInfo(combatData.skillID);
        }

        cbData = combatData;
        foreach (HurtData hd in cbData.hurtDatas)
        {
            Attack(hd);
        }
    }

    /**
		* 攻击的具体实现
		* */
    private void Attack(HurtData hd)
    {
        float damage = 0;
        float hitBackDamage = 0;
        if (IsHit(cbData.attack, hd.target))
        {
            // A skill whose type is neither Cast nor Perform leaves damage at 0.
            if (skillInfo == null)
            {
                damage = CalculateHitDamage(cbData, hd.target);
            }
            else if (skillInfo.skillType == (int)SkillTypeEnum.Cast)
            {
                damage = CalculateCastDamage(cbData, hd.target);
            }
            else if (skillInfo.skillType == (int)SkillTypeEnum.Perform)
            {
                damage = CalculatePerformDamage(cbData, hd.target);
            }

            hd.damage = (int)damage;

            // An effect is applied only while the target still has Normal; the target keeps it, so
            // later hits see it and skip the roll.
            if (HaveHurtEffect() && hd.target.hurtEffect == HurtEffect.Normal)
            {
                hd.hurtEffect = (HurtEffect)skillInfo.attackEffect;
                hd.target.hurtEffect = hd.hurtEffect;
            }
        }

        // Checked even on a miss, and a Mess or Faint entry gets no counter roll. hitBack is first
        // set to 1 and then overwritten by the truncated counter damage.
        if (hd.hurtEffect != HurtEffect.Mess && hd.hurtEffect != HurtEffect.Faint)
        {
            if (IsCounterAttack(hd.target))
            {
                hd.hitBack = 1;
                hitBackDamage = CaculateCounterAttackDamage(cbData, hd.target);
                hd.hitBack = (int)hitBackDamage;
            }
        }
    }

    /// <summary>
    /// 计算普通攻击伤害，如果攻击无技能
    /// </summary>
    private float CalculateHitDamage(CombatData cbData, ActorData targetMaker)
    {
        float damage = 0;
        bool isCrit = IsCrit(cbData.attack);
        bool isIgnore = IsIgnore(cbData.attack);

        float defense = targetMaker.defense;
        float criDamage = cbData.attack.criDamage;
        float physicsDamage = cbData.attack.damage;
        float curLevel = cbData.attack.level;

        float baseDamage = physicsDamage;
        // Level curve: level 10 gives 55 + 50 = 105. Defence equal to this value makes the
        // arctangent 0 and keeps base damage whole; very high defence approaches a factor of about
        // 0.686, and defence 0 gives atan(-1), a factor of about 1.157.
        float subNumber = curLevel * 5.5f + curLevel * curLevel / 2;
        // Unity's float Random.Range includes both ends, so the factor lies in 0.9..1.1.
        float floatNumber = 0.9f + 0.2f * UnityEngine.Random.Range(0f, 1f);

        if (isCrit && isIgnore)
        {
            // Crit with ignore leaves out the defence term entirely.
            damage = baseDamage * criDamage * floatNumber;
            cbData.powerUp |= (int)(DamageEffect.Crit | DamageEffect.Ignore);
        }
        else if (isCrit)
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * criDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Crit;
        }
        else if (isIgnore)
        {
            damage = baseDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Ignore;
        }
        else
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * floatNumber;
        }

        return damage;
    }

    /// <summary>
    /// 计算施法技能伤害
    /// </summary>
    private float CalculateCastDamage(CombatData cbData, ActorData targetMaker)
    {
        float damage = 0;
        bool isCrit = IsCrit(cbData.attack);
        bool isIgnore = IsIgnore(cbData.attack);

        float defense = targetMaker.spellDefense;
        float criDamage = cbData.attack.criDamage;
        float spellDamage = cbData.attack.spellDamage;
        float curLevel = cbData.attack.level;

        // Cast uses spell damage against spell defence: spellDamage 200, multipleOfAttack 150 and
        // additionalDamage 20 give 200 × 1.5 + 20 = 320.
        float baseDamage = spellDamage * skillInfo.multipleOfAttack * 0.01f + skillInfo.additionalDamage;
        float subNumber = curLevel * 5.5f + curLevel * curLevel / 2;
        float floatNumber = 0.9f + 0.2f * UnityEngine.Random.Range(0f, 1f);

        if (isCrit && isIgnore)
        {
            damage = baseDamage * criDamage * floatNumber;
            cbData.powerUp |= (int)(DamageEffect.Crit | DamageEffect.Ignore);
        }
        else if (isCrit)
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * criDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Crit;
        }
        else if (isIgnore)
        {
            damage = baseDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Ignore;
        }
        else
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * floatNumber;
        }

        return damage;
    }

    /// <summary>
    /// 计算法术技能伤害
    /// </summary>
    private float CalculatePerformDamage(CombatData cbData, ActorData targetMaker)
    {
        float damage = 0;
        bool isCrit = IsCrit(cbData.attack);
        bool isIgnore = IsIgnore(cbData.attack);

        float defense = targetMaker.defense;
        float criDamage = cbData.attack.criDamage;
        float physicsDamage = cbData.attack.damage;
        float curLevel = cbData.attack.level;

        // The same shape with physical damage against physical defence.
        float baseDamage = physicsDamage * skillInfo.multipleOfAttack * 0.01f + skillInfo.additionalDamage;
        float subNumber = curLevel * 5.5f + curLevel * curLevel / 2;
        float floatNumber = 0.9f + 0.2f * UnityEngine.Random.Range(0f, 1f);

        if (isCrit && isIgnore)
        {
            damage = baseDamage * criDamage * floatNumber;
            cbData.powerUp |= (int)(DamageEffect.Crit | DamageEffect.Ignore);
        }
        else if (isCrit)
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * criDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Crit;
        }
        else if (isIgnore)
        {
            damage = baseDamage * floatNumber;
            cbData.powerUp |= (int)DamageEffect.Ignore;
        }
        else
        {
            damage = baseDamage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * floatNumber;
        }

        return damage;
    }

    /// <summary>
    /// 计算被反作用伤害
    /// </summary>
    private float CaculateCounterAttackDamage(CombatData cbData, ActorData targetMaker)
    {
        // Uses the target's damage against the attacker's defence, with the attacker's level for
        // the curve; there is no crit or ignore roll.
        float counterAttackDamage = 0;

        float curLevel = cbData.attack.level;
        float damage = targetMaker.damage;
        float defense = cbData.attack.defense;
        float subNumber = curLevel * 5.5f + curLevel * curLevel / 2;
        float floatNumber = 0.9f + 0.2f * UnityEngine.Random.Range(0f, 1f);

        counterAttackDamage = damage * (1 - 0.2f * Mathf.Atan((defense - subNumber) / subNumber)) * floatNumber;

        return counterAttackDamage;
    }

    private bool HaveHurtEffect()
    {
        // attackEffect 1 gets no roll; additionalRate is a percentage, so 30 gives a 30% chance.
        if (skillInfo != null && skillInfo.attackEffect != 1)
        {
            float value = UnityEngine.Random.Range(0f, 1f);
            if (value <= skillInfo.additionalRate * 0.01)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsHit(ActorData attacker, ActorData target)
    {
        // Hit chance is the attacker's share of hit plus the target's dodge: 80 hit and 20 dodge
        // give 0.8. If both are zero the result is NaN, the comparison is false, and the hit
        // fails.
        float hitRate = attacker.hitsPercent / (attacker.hitsPercent + target.dodgePercent);
        return UnityEngine.Random.Range(0f, 1f) <= hitRate;
    }

    private bool IsCrit(ActorData attacker)
    {
        float value = UnityEngine.Random.Range(0f, 1f);
        // criPercent, ignorePercent and counterAttackRage are compared directly with a 0..1 roll,
        // so they are fractions, unlike additionalRate.
        return value <= attacker.criPercent;
    }

    private bool IsIgnore(ActorData attacker)
    {
        float value = UnityEngine.Random.Range(0f, 1f);
        return value <= attacker.ignorePercent;
    }

    private bool IsCounterAttack(ActorData target)
    {
        float value = UnityEngine.Random.Range(0f, 1f);
        return value <= target.counterAttackRage;
    }
}
