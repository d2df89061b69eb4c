/*
 * Runs a whole turn-based battle between two lists of actors on a shared 9 by 9 grid split at row
 * seprateY, and records each action as a CombatData in combatList. The constructor copies the two
 * sides from ActorManager, gives every actor targeting delegates bound to the opposing list and
 * its own list, and groups all actors by speed. Run then repeats RoundStart (random order for
 * ties), Fighting (each actor picks a skill, a set of targets and damage or healing) and RoundOver
 * (the dead are pruned and cooldowns tick) until a side is empty or 1000 rounds have passed.
 * skillId and skillInfo hold the state of the current action, and SelectSkill, UpdateSkillInfo and
 * the hurt and cure steps must use them in that order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 战斗计算
/// </summary>
public class Combat
{
    /// <summary>
    /// Row index that splits the grid into two halves. Targeting and cure ordering rank rows by
    /// their distance from this row, and a smaller distance means nearer the front.
    /// </summary>
    public const int seprateY = 5;

    /// <summary>
    /// Grid bounds. The constructor fixes both at 9, and they serve as loop limits when scanning
    /// actorArray.
    /// </summary>
    public readonly int maxX;
    public readonly int maxY;

    /// <summary>
    /// Number of rounds completed by the current Run call. Run stops at 1000.
    /// </summary>
    public int roundCount;
    /// <summary>
    /// Grid indexed [gridX, gridY]. It is the same array object as ActorManager's, so clearing a
    /// cell here also clears it there.
    /// </summary>
    protected ActorData[,] actorArray;
    /// <summary>
    /// Holds one entry per action taken, appended in the order the actions happen. Nothing in this
    /// class clears it between Run calls.
    /// </summary>
    public List<CombatData> combatList = new List<CombatData>();
    protected List<ActorData> rightList;
    protected List<ActorData> leftList;
    protected ActorManager actorMgr;
    
    /// <summary>
    /// Holds one group per distinct speed, fastest group first. RoundStart reshuffles ties inside
    /// each group, and RoundOver removes the dead.
    /// </summary>
    protected List<List<ActorData>> speedList = new List<List<ActorData>>();

    /// <summary>
    /// Tie-breaker used by GetNearTarget. It receives a candidate's gridX and the attacker's
    /// column.
    /// </summary>
    public delegate bool CompareX(int a, int b);

    #region private data
    /// <summary>
    /// Skill chosen for the actor that is acting now. A value of 0 means a plain hit.
    /// </summary>
    private int skillId;
    /// <summary>
    /// Details of the current skill. SelectSkill also overwrites this field while it tests
    /// candidates, so UpdateSkillInfo must run after SelectSkill.
    /// </summary>
    private SkillInfo skillInfo;
    #endregion

    /// <summary>
    ///构造函数 
    /// </summary>
    public Combat()
    {
        this.roundCount = 0;
        this.maxX = 9;
        this.maxY = 9;

        this.actorMgr = ActorManager.Instance;

        int fightCount = this.actorMgr.fightList.Count;

        // Both sides are built as new lists, so removing the dead during the fight does not shrink
        // ActorManager's own lists.
        this.rightList = new List<ActorData>();
        for (int i = 0; i < fightCount; i++)
        {
			this.rightList.Add((ActorData)actorMgr.fightList[i]);
        }

		this.leftList = new List<ActorData>(this.actorMgr.enemyList);
        this.actorArray = this.actorMgr.actorArray;

        // Both calls read the two lists, so they must run only after rightList and leftList are
        // filled.
        SetDelegateFunc();
        SortBySpeed();
    }

    /// <summary>
    /// Gives every actor closures over this Combat's lists. Because the closures read the lists
    /// when called, they see each side as it is after dead actors have been removed. Right-side
    /// actors aim at leftList, and they cure, check for cure targets and get confused within
    /// rightList. Left-side actors do the mirror of this.
    /// </summary>
    private void SetDelegateFunc()
    {
        foreach (ActorData pd in rightList)
        {
            pd.GetNearActor = ((p) =>
            {
                // When two candidates are the same distance from the column, a right-side attacker
                // prefers the one with the larger gridX.
                return GetNearTarget(leftList, p, (a, b) => { return a > b; });
            }
            );
            pd.GetNormalActor = GetNormalLeftTarget;
            pd.FindCureTarget = (p) =>
            {
                return FindCurTarget(rightList, p);
            }
            ;

            pd.HaveCureTarget = () =>
            {
                List<ActorData> list = this.rightList.FindAll((p) =>
                {
                    // The threshold uses integer halving. With maxHealth 101 the threshold is 50,
                    // so health 50 qualifies and 51 does not.
                    return p.health <= p.maxHealth / 2;
                }
                );

                return list.Count > 0;
            }
            ;


            pd.GetMessActor = (p) =>
            {
                return GetMessTarget(rightList, p);
            }
            ;

            pd.GetColumnActors = GetRightColumnActors;
        }

        foreach (ActorData ed in leftList)
        {
            ed.GetNearActor = ((p) =>
            {
                // When two candidates are the same distance from the column, a left-side attacker
                // prefers the one with the smaller gridX.
                return GetNearTarget(rightList, p, (a, b) => { return a < b; });
            }
            );

            ed.GetNormalActor = GetNormalRightTarget;
            ed.FindCureTarget = (p) =>
            {
                return FindCurTarget(leftList, p);
            }
            ;

            ed.HaveCureTarget = () =>
            {
                List<ActorData> list = this.leftList.FindAll((p) =>
                {
                    return p.health <= p.maxHealth / 2;
                }
                );

                return list.Count > 0;
            }
            ;

            ed.GetMessActor = (p) =>
            {
                return GetMessTarget(leftList, p);
            }
            ;

            ed.GetColumnActors = GetLeftColumnActors;
        }
    }

    private void ShowRight()
    {
        // Logs each right-side actor's stats. Every entry is cast to PlayerData.
        foreach (PlayerData pd in rightList)
        {
            string str = string.Format("player id {0}, name: {1}, level: {2}, pos: {3}, health {4}, maxHealth {5}", pd.id,
                                       pd.actorName, pd.level, pd.pos, pd.health, pd.maxHealth);
            Debugger.Log(str);
        }
    }

    /// <summary>
    /// 我方和敌方所有人物按速度排序
    /// </summary>
    private void SortBySpeed()
    {
        // Gathers every speed and sorts the values ascending, then walks from the end so that each
        // distinct value is met once, fastest first. Each group lists left actors before right
        // actors of that speed. Example: left speeds 7 and 3 with right speed 7 give the sorted
        // array [3,7,7], which yields the groups [L7, R7] and then [L3].
        int[] speed = new int[leftList.Count + rightList.Count];

        for (int i = 0; i < leftList.Count; i++)
        {
            speed[i] = leftList[i].speed;
        }

        for (int i = leftList.Count; i < speed.Length; i++)
        {
            speed[i] = rightList[i - leftList.Count].speed;
        }

        Array.Sort(speed);
        int iLast = -1;
        for (int i = speed.Length - 1; i >= 0; i--)
        {
            int iSpeed = speed[i];
            if (iLast != iSpeed)
            {
                iLast = iSpeed;

                List<ActorData> list = new List<ActorData>();
                list.AddRange(leftList.FindAll((p) => { return p.speed == iSpeed; }));
                list.AddRange(rightList.FindAll((p) => { return p.speed == iSpeed; }));
                speedList.Add(list);
            }
        }
    }

    /// <summary>
    /// 是否可以继续战斗
    /// </summary>
    /// <returns>true|false</returns>
    private bool CanFighting()
    {
        // A fight continues only while both sides still have at least one actor.
        return leftList.Count > 0 && rightList.Count > 0;
    }

	/// <summary>
	/// Plays rounds until a side is wiped out or 1000 rounds pass. It then calls CDDown(1000),
	/// which brings every survivor's cooldowns of up to 1000 down to zero. The result is whether
	/// rightList still holds anyone. This is also true when the round cap ends a fight with both
	/// sides still standing.
	/// </summary>
	public bool Run() {
		roundCount = 0;

		while (CanFighting () && roundCount < 1000) {
			RoundStart ();
			
			Fighting ();
			
			RoundOver ();

			++roundCount;
		}

		CDDown (1000);

		return this.rightList.Count > 0;
	}

    /// <summary>
    /// Orders actors by randomSpeed, highest first. The method returns 1 when b's value is higher,
    /// so b sorts ahead of a.
    /// </summary>
    public static int CompareSpeed(ActorData a, ActorData b)
    {
        if (b.randomSpeed == a.randomSpeed)
            return 0;
        return b.randomSpeed > a.randomSpeed ? 1 : -1;
    }

    /// <summary>
    /// Reshuffles only the groups that hold several actors. Each actor gets a fresh value in [0,1]
    /// and the group is sorted highest first, so equal-speed actors act in a new random order each
    /// round.
    /// </summary>
    private void RoundStart()
    {
        foreach (List<ActorData> list in speedList)
        {
            if (list.Count > 1)
            {
                foreach (ActorData data in list)
                {
                    data.randomSpeed = UnityEngine.Random.Range(0.0f, 1f);
                }

                list.Sort(CompareSpeed);
            }
        }
    }

    private void Fighting()
    {
        // Actors act in speedList order. Dead actors stay in their groups until RoundOver, so the
        // health check skips anyone killed earlier in the round, and CanFighting stops all further
        // actions once a side is empty.
        foreach (List<ActorData> speedGroup in speedList)
        {
			foreach (ActorData actor in speedGroup) {
				if (actor.health > 0 && CanFighting ()) {
					// A fainted actor loses its action but still reaches the reset below, so faint
					// lasts for one turn.
					if (actor.hurtEffect != HurtEffect.Faint) {
						CombatData data = new CombatData ();

						skillId = SelectSkill (actor);

						UpdateSkillInfo (actor);

						// A skillType of 4 takes the cure branch, which picks a single target from
						// the actor's own side. Every other type goes through FindTarget and
						// HurtTarget.
						if (skillInfo.skillType != 4) {
							ActorData target = FindTarget (actor);
							
							HurtTarget (actor, target, data);
							
						} else {
							ActorData target = (ActorData)actor.FindCureTarget (actor);
							
							CureTarget (actor, target, data);
						}
						
						combatList.Add (data);
					}

					// Any effect the actor carried is cleared after its turn, whether or not it
					// acted.
					actor.hurtEffect = HurtEffect.Normal;
				}
			}
        }
    }

    private ActorData GetNearTarget(List<ActorData> list, ActorData data, CompareX Call)
    {
        // Picks the enemy whose row is closest to seprateY. On that row it picks the actor whose
        // gridX is closest to the attacker's column, and Call settles exact ties. Example: an
        // attacker in column 4 faces candidates at x 3 and x 5 on the front row. For a right-side
        // attacker Call(5,4) is true, so x 5 wins whichever candidate is met first. list must hold
        // at least one actor, because list[0] seeds the search.
        int col = data.gridX;
        int row = list[0].gridX;
        int iRow = list[0].gridY;

        foreach (ActorData attack in list)
        {
            if (Mathf.Abs(attack.gridY - Combat.seprateY) < Mathf.Abs(iRow - Combat.seprateY))
            {
                iRow = attack.gridY;
                row = attack.gridX;
            }
            else if (iRow == attack.gridY)
            {
                if (Mathf.Abs(attack.gridX - col) < Mathf.Abs(row - col))
                {
                    row = attack.gridX;
                }
                else if (Mathf.Abs(attack.gridX - col) == Mathf.Abs(row - col) && Call(attack.gridX, col))
                {
                    row = attack.gridX;
                }
            }
        }

        // The result is read back from the grid at the chosen cell.
        return actorArray[row, iRow];
    }

    /// <summary>
    /// 获取混乱状态下，攻击某个目标，其他目标受到的波及目标
    /// </summary>
    private ActorData GetMessTarget(IEnumerable<ActorData> selfGroup, ActorData attack)
    {
        // The pool is the attacker's own side minus itself, plus the one enemy that GetEnemyTarget
        // would hit, and each entry is equally likely. With three allies including the attacker,
        // the two other allies and the enemy each have a one-in-three chance.
        List<ActorData> list = new List<ActorData>(selfGroup);
        list.Remove(attack);
        ActorData enemy = GetEnemyTarget(attack);
        list.Add(enemy);

        int rand = 0;
        if (list.Count > 1)
        {
            // The int overload of Random.Range excludes its maximum, so the index stays inside the
            // list.
            rand = UnityEngine.Random.Range(0, list.Count);
        }

        return list[rand];
    }
    
    /// <summary>
    /// 获取一个普通目标
    /// </summary>
    private ActorData GetNormalRightTarget(int x)
    {
        // Scans column x outward from the row just past seprateY and returns the first occupant.
        // It returns null if that part of the column is empty.
        for (int y = Combat.seprateY + 1; y < maxY; y++)
        {
            if (actorArray[x, y] != null)
            {
                return actorArray[x, y];
            }
        }

        return null;
    }

    private ActorData GetNormalLeftTarget(int x)
    {
        // Does the mirror scan below seprateY, from row 4 down to row 0.
        for (int y = Combat.seprateY - 1; y >= 0; y--)
        {
            if (actorArray[x, y] != null)
            {
                return actorArray[x, y];
            }
        }

        return null;
    }

    /// <summary>
    /// 取得一个敌人作为目标
    /// </summary>
    /// <param name="attack">进攻的人</param>
    private ActorData GetEnemyTarget(ActorData attack)
    {
        // Prefers the first opponent straight across in the attacker's own column. Only when
        // nobody is there does it fall back to the nearest-row search.
        ActorData target = (ActorData)attack.GetNormalActor(attack.gridX);
        if (target != null)
            return target;

        return (ActorData)attack.GetNearActor(attack);
    }

    private ActorData FindTarget(ActorData attack)
    {
        // A confused attacker may hit an ally as well as the usual enemy.
        if (attack.hurtEffect == HurtEffect.Mess)
        {
            return attack.GetMessActor(attack);
        }

        return GetEnemyTarget(attack);
    }

    /// <summary>
    /// 更新当前技能信息
    /// </summary>
    private void UpdateSkillInfo(ActorData attack)
    {
        skillInfo = null;
        // Uses the looked-up skill only when a skill was chosen and the actor is not sealed.
        // Otherwise it builds a plain single-target hit with no added effect, which GetBaseDamage
        // turns into the actor's raw damage.
        if (skillId != 0 && attack.hurtEffect != HurtEffect.Sealed)
        {
            skillInfo = SkillManager.GetSkillInfo(skillId);
        }
        else
        {
            skillInfo = new SkillInfo();
            skillInfo.attactType = (int)AttactTypeEnum.Point;
            skillInfo.skillType = (int)SkillTypeEnum.Hit;
            skillInfo.attackEffect = (int)HurtEffect.Normal;
        }
    }
    private void HurtTarget(ActorData attack, ActorData target, CombatData data)
    {
        // The crit and ignore rolls are made once per action and shared by every target. Targets
        // are then damaged in order, and each target's index sets its falloff in Attack. Only a
        // single-target attack can be countered, and only when the damage leaves the target alive
        // and IsHitBack succeeds. The counter damage is stored on that HurtData and later applied
        // to the attacker in HealthChange.
        data.attack = attack;
        data.skillID = skillId;
        data.skillType = (SkillTypeEnum)skillInfo.skillType;

        ActorData[] list = GetHurtList(target, (AttactTypeEnum)skillInfo.attactType);

        HurtData[] array = new HurtData[list.Length];
        data.hurtDatas = array;
        if (data.skillType != SkillTypeEnum.Cure)
        {
            Critically(data);
            Ignore(data);

            for (int i = 0; i < list.Length; i++)
            {
                array[i] = new HurtData();
                array[i].target = list[i];
                this.Attack(data, skillInfo, array[i], i);
            }

            HurtData hurtData = array[0];
            if (skillInfo.attactType == (int)AttactTypeEnum.Point && hurtData.damage < hurtData.target.health && IsHitBack(hurtData))
            {
                // The target is passed first, so the counter uses the target's damage and level
                // against the original attacker's defense.
                hurtData.hitBack = CaculateHitBackDamage(hurtData.target, data.attack);
            }
        }
        else
        {
            for (int i = 0; i < list.Length; i++)
            {
                array[i] = new HurtData();
                array[i].target = list[i];
                Cure(data, skillInfo, array[i]);
            }
        }

        HealthChange(data);
    }

    private void Attack(CombatData data, SkillInfo skill, HurtData hd, int pos)
    {
        // Damage falls off by position. Index 0 takes full damage, index 1 takes 80 percent, and
        // index 2 or later takes 60 percent. Example: 100 damage at index 4 clamps to position 2
        // and becomes 60.
        pos = Mathf.Clamp(pos, 0, 2);
        float t = 0.2f;

        if (IsHit(data.attack, hd.target))
        {
            float percent = 1f - t * pos;
            hd.damage = this.CalculateDamage(data, hd.target, skill);

            hd.damage = (int)(hd.damage * percent);
            hd.act = ActionType.Hurt;
        }
        else
        {
            // A miss leaves the damage at 0.
            hd.act = ActionType.Dodge;
        }

        // The effect roll is independent of the hit roll, so a dodged target can still receive the
        // effect. The effect applies only when its enum value is above the HurtData's current one,
        // which starts at Normal. It is also copied onto the target, so it shapes that target's
        // next turn.
        if (HaveHurtEffect(skill, data.attack) && (int)skill.attackEffect > (int)hd.hurtEffect)
        {
            hd.hurtEffect = (HurtEffect)skill.attackEffect;
            hd.target.hurtEffect = hd.hurtEffect;
        }

        // The finished HurtData is passed, together with the attacker's gridY, to
        // Wizard.Instance.God before HealthChange applies it.
        Wizard.Instance.God(hd, data.attack.gridY);
    }

    /// <summary>
    ///是否暴击
    /// </summary>
    private void Critically(CombatData data)
    {
        // Sets bit 1 of powerUp. Ignore sets bit 2, so when both succeed powerUp is 3, a case that
        // CalculateDamage handles on its own.
        if (Rand() <= data.attack.criPercent)
        {
            data.powerUp |= 1;
        }
    }

    private void Ignore(CombatData data)
    {
        if (Rand() <= data.attack.ignorePercent)
        {
            data.powerUp |= 2;
        }
    }

    /// <summary>
    /// 治疗目标
    /// </summary>
    private void CureTarget(ActorData attack, ActorData target, CombatData data)
    {
        data.attack = attack;
        data.skillID = skillId;
        data.skillType = (SkillTypeEnum)skillInfo.skillType;

        // A cure heals exactly one target. HealthChange applies the cure as negative damage.
        data.hurtDatas = new HurtData[1];
        data.hurtDatas[0] = new HurtData();
        data.hurtDatas[0].target = target;
        Cure(data, skillInfo, data.hurtDatas[0]);
        HealthChange(data);
    }

    private void RemoveActorData(ActorData actor)
    {
		// Removing the actor from both lists avoids checking which side it is on. Clearing its
		// grid cell makes later searches in the same round skip it.
		this.leftList.Remove(actor);
		this.rightList.Remove(actor);
        this.actorArray[actor.gridX, actor.gridY] = null;
    }
    
    private void HealthChange(CombatData data)
    {
        foreach (HurtData hd in data.hurtDatas)
        {
            // Subtracting a negative heal raises health, and the clamp keeps health between 0 and
            // maxHealth. Example: health 30 with maxHealth 100 and a heal of -80 gives 110, which
            // is clamped to 100.
            hd.target.health -= hd.damage;
            hd.target.health = Mathf.Clamp(hd.target.health, 0, hd.target.maxHealth);

            if (hd.target.health <= 0)
            {
                hd.target.health = 0;
                // A dead target cannot counter, so its hitBack is zeroed before the target is
                // removed.
                hd.hitBack = 0;
                hd.hurtEffect = HurtEffect.Dead;

                RemoveActorData(hd.target);
            }
            else
            {
                // A surviving target is notified with the amount, which is negative for heals. The
                // attacker then takes any counter damage.
                hd.target.OnActorHurt(hd.damage);
                data.attack.health -= hd.hitBack;
                data.action = ActionType.Hurt;
            }
        }


        // Counter damage can kill the attacker, who is then removed like any target.
        if (data.attack.health <= 0)
        {
            data.attack.health = 0;
            data.effect = HurtEffect.Dead;

            RemoveActorData(data.attack);
        }
    }

    /// <summary>
    /// 清理回合数据
    /// </summary>
    private void RoundOver()
    {
        //清理人员
        rightList.RemoveAll((p) => { return p.health <= 0; });
        leftList.RemoveAll((p) => { return p.health <= 0; });

        for (int x = 0; x < maxX; x++)
        {
            for (int y = 0; y < maxY; y++)
            {
                // Clears any grid cell that still holds an actor at zero health.
                if (actorArray[x, y] != null && actorArray[x, y].health == 0)
                {
                    actorArray[x, y] = null;
                }
            }
        }

        //清理出手id
        foreach (List<ActorData> list in speedList)
        {
            list.RemoveAll((p) => { return p.health <= 0; });
        }

        // Empty groups are dropped, so later rounds walk only groups that still hold living
        // actors.
        speedList.RemoveAll((List<ActorData> p) => { return p.Count == 0; });

        // One round of cooldown passes for every living actor.
        CDDown(1);
    }

    /// <summary>
    /// 找到最近的受治疗目标
    /// </summary>
    private int ComparePos(ActorData data1, ActorData data2)
    {
        // Sorts cure candidates by row distance from seprateY, nearest first. On a tie it sorts by
        // gridX ascending when data1 sits above seprateY, and descending otherwise.
        bool forceRight = data1.gridY > Combat.seprateY;

        int v1 = Mathf.Abs(data1.gridY - Combat.seprateY);
        int v2 = Mathf.Abs(data2.gridY - Combat.seprateY);
        if (v1 > v2)
        {
            return 1;
        }
        else if (v1 < v2)
        {
            return -1;
        }

        return forceRight ? data1.gridX - data2.gridX : data2.gridX - data1.gridX;
    }

    private ActorData FindCurTarget(IEnumerable<ActorData> list, ActorData attack)
    {
        // Candidates are allies at or below half health, using integer halving, and ComparePos
        // picks the nearest of them. If nobody is hurt enough, the method logs an error and
        // returns the healer itself.
        List<ActorData> error = new List<ActorData>(list);

        error = error.FindAll((p) =>
        {
            return p.health <= p.maxHealth / 2;
        }
        );

        if (error.Count > 0)
        {
            error.Sort(ComparePos);
            return error[0];
        }

        Debugger.LogError("no cure target");
        return attack;
    }

    /// <summary>
    /// 判断是否有能力发动相应的技能
    /// </summary>
    private bool CanSelectSkill(ActorData actor, int id)
    {
        // Decides from the skillInfo field, which SelectSkill has just loaded. Perform and Cast
        // are always usable, and Cure is usable only when some ally is at or below half health.
        // Any other type is refused.
        if (skillInfo.skillType == (int)SkillTypeEnum.Perform
            || skillInfo.skillType == (int)SkillTypeEnum.Cast)
        {
            return true;
        }
        else if (skillInfo.skillType == (int)SkillTypeEnum.Cure)
        {
            return actor.HaveCureTarget();
        }

        return false;
    }

    private int SelectSkill(ActorData actor)
    {
        // Any active effect on the actor forces a plain hit.
        if (actor.hurtEffect != HurtEffect.Normal)
        {
            return 0;
        }

        skillId = 0;
        int[] skillRound = actor.skillRound;

        // A rage bar of 100 or more fires the limit skill and empties the bar. No cooldown is set
        // for it.
        if (actor.rage >= 100 && actor.limitSkill != 0)
        {
            actor.rage = 0;
            return actor.limitSkill;
        }

        // Takes the first slot whose cooldown is spent and whose skill the actor can use. The
        // cooldown is set to round + 1 because RoundOver subtracts 1 at the end of this same
        // round. Example: with round 2 the slot reads 3, then 2, 1 and 0 across three RoundOvers,
        // so the skill sits out two full rounds.
        for (int i = 0; i < skillRound.Length; i++)
        {
            if (skillRound[i] <= 0 && actor.activeSkills[i] != 0)
            {
                int sid = actor.activeSkills[i];
                skillInfo = SkillManager.GetSkillInfo(sid);
                if (CanSelectSkill(actor, sid))
                {
                    skillId = sid;
                    actor.skillRound[i] = skillInfo.round + 1;
                    break;
                }
            }
        }

        return skillId;
    }

    /// <summary>
    /// 更新技能cd
    /// </summary>
    private void CDDown(int round)
    {
        // Lowers every cooldown slot of each living actor by round, never going below 0.
        foreach (ActorData pd in rightList)
        {
            for (int i = 0; i < pd.skillRound.Length; i++)
            {
                pd.skillRound[i] = Mathf.Max(0, pd.skillRound[i] - round);
            }
        }

        foreach (ActorData ed in leftList)
        {
            for (int i = 0; i < ed.skillRound.Length; i++)
            {
                ed.skillRound[i] = Mathf.Max(0, ed.skillRound[i] - round);
            }
        }
    }


    /// <summary>
    /// 取得一行的人
    /// </summary>
    private ActorData[] GetRowActors(int gridY)
    {
        // Collects every occupied cell of row gridY, in order of increasing x.
        List<ActorData> list = new List<ActorData>();
        for (int i = 0; i < maxX; i++)
        {
            if (actorArray[i, gridY] != null)
            {
                list.Add(actorArray[i, gridY]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// 取得一列的人
    /// </summary>
    private ActorData[] GetLeftColumnActors(int gridX)
    {
        // Collects the occupied cells of column gridX below seprateY, nearest to it first.
        List<ActorData> list = new List<ActorData>();
        for (int i = Combat.seprateY - 1; i >= 0; i--)
        {
            if (actorArray[gridX, i] != null)
            {
                list.Add(actorArray[gridX, i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// 取得一列的人
    /// </summary>
    private ActorData[] GetRightColumnActors(int gridX)
    {
        // Collects the occupied cells of column gridX from seprateY itself upward, nearest first.
        List<ActorData> list = new List<ActorData>();
        for (int i = Combat.seprateY; i < maxY; i++)
        {
            if (actorArray[gridX, i] != null)
            {
                list.Add(actorArray[gridX, i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    ///交换列表中的对象到第一个
    /// </summary>
    private void SwapTarget(ActorData target, ActorData[] array)
    {
        // Moves the chosen target into slot 0. That target then takes full damage and is the one
        // checked for a counter in HurtTarget.
        int count = array.Length;
        if (count > 1)
        {
            if (array[0] != target)
            {
                int index = Array.FindIndex(array, (p) => { return p == target; });
                ActorData attack = array[0];
                array[0] = array[index];
                array[index] = attack;
            }
        }
    }

    private ActorData[] GetHurtList(ActorData target, AttactTypeEnum type)
    {
        ActorData[] list = null;

        switch (type)
        {
            case AttactTypeEnum.Point:
                return new ActorData[] { target };

            case AttactTypeEnum.Row:
                list = GetRowActors(target.gridY);
                break;

            case AttactTypeEnum.Column:
                list = target.GetColumnActors(target.gridX);
                break;

            case AttactTypeEnum.All:
                // For an area attack, the target's row picks the whole side. A row above seprateY
                // means rightList, and any other row means leftList.
                list = (target.gridY > Combat.seprateY) ? rightList.ToArray() : leftList.ToArray();
                break;
        }


        SwapTarget(target, list);

        return list;
    }

    private float Rand()
    {
        // Returns a uniform float in [0,1]. The float overload of Random.Range includes both ends,
        // so a chance of 1 always succeeds.
        return UnityEngine.Random.Range(0.0f, 1.0f);
    }

    private float Rand(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// 判断命中
    /// </summary>
    private bool IsHit(ActorData attacker, ActorData target)
    {
        // The hit chance is hitsPercent's share of the sum of hitsPercent and the target's
        // dodgePercent.
        float p = attacker.hitsPercent / (attacker.hitsPercent + target.dodgePercent);
        return Rand() <= p;
    }

    /// <summary>
    /// 是否会反击
    /// </summary>
    private bool IsHitBack(HurtData hd)
    {
        // A target that this attack left confused or fainted cannot counter. Otherwise the
        // target's counterAttackRage is its chance to counter.
        if (hd.hurtEffect != HurtEffect.Mess && hd.hurtEffect != HurtEffect.Faint)
            return Rand() <= hd.target.counterAttackRage;

        return false;
    }

    /// <summary>
    /// 附加效果是否发生
    /// </summary>
    private bool HaveHurtEffect(SkillInfo skill, ActorData actor)
    {
        // Only a skill with a non-Normal effect rolls against additionalRate.
        if (skill.attackEffect != (int)HurtEffect.Normal)
        {
            return Rand() <= skill.additionalRate;
        }

        return false;
    }

    private float GetBaseDamage(ActorData attacker, SkillInfo skill)
    {
        // Perform scales physical damage, while Cast and Cure scale spellDamage, each times
        // multipleOfAttack plus additionalDamage. Hit uses raw damage, and any other type logs an
        // error and yields 1.
        SkillTypeEnum type = (SkillTypeEnum)skill.skillType;
        switch (type)
        {
            case SkillTypeEnum.Perform:
                return attacker.damage * skill.multipleOfAttack + skill.additionalDamage;

            case SkillTypeEnum.Cast:
                return attacker.spellDamage * skill.multipleOfAttack + skill.additionalDamage;

            case SkillTypeEnum.Hit:
                return attacker.damage;

            case SkillTypeEnum.Cure:
                    return attacker.spellDamage * skill.multipleOfAttack + skill.additionalDamage;

            default:
                Debugger.LogError("error perform type");
                break;
        }

        return 1.0f;
    }

    private float CalculateDefined(int level, float defense)
    {
        // Turns defense into a damage multiplier around the attacker's level curve k = 11L + L
        // squared. Defense equal to k gives 1, more defense shrinks the multiplier, and less
        // defense grows it, with the arctangent keeping it bounded. Example: level 10 gives k =
        // 210. Defense 420 then gives 1 - 0.3 × atan(1) ≈ 0.76, and defense 0 gives about 1.24.
        float k = (level * 5.5f + level * level / 2.0f) * 2.0f;
        float d = defense - k;
        d /= k;
        d = 1f - 0.3f * Mathf.Atan(d);
        return d;
    }

    /// <summary>
    /// 战斗系统核心，计算伤害量
    /// </summary>
	private int CalculateDamage(CombatData data, ActorData target, SkillInfo skill)
    {
        ActorData attacker = data.attack;
        // The base damage gets a roll of plus or minus 10 percent. A powerUp of 3 multiplies by
        // criDamage and skips defense, and a powerUp of 2 skips defense only. Values 0 and 1 apply
        // the defense multiplier, and 1 also multiplies by criDamage. The int cast truncates the
        // fraction.
        float d = GetBaseDamage(attacker, skill);

        d *= Rand(0.9f, 1.1f);

        if (data.powerUp == 3)
        {
            //May 12, 2016 策划修改，不再计算防御，暴击和必中同时成立，只算暴击
            d *= attacker.criDamage;
        }
        else if (data.powerUp != 2)
        {
            // Cast skills are met by spellDefense and all others by defense, always measured
            // against the attacker's own level.
            int defense = skill.skillType == (int)SkillTypeEnum.Cast ? target.spellDefense : target.defense;
            d *= CalculateDefined(attacker.level, defense);
            
            if (data.powerUp == 1)
            {
                d *= attacker.criDamage;
            }
        }

        return (int)d;
    }

    private int CaculateHitBackDamage(ActorData attack, ActorData target)
    {
        // A counter is a plain physical hit. It uses the counter-attacker's damage, a roll of plus
        // or minus 10 percent, and the defense multiplier from its level against the other actor's
        // defense.
        float d = attack.damage;

        d *= Rand(0.9f, 1.1f);

        d *= CalculateDefined(attack.level, target.defense);

        return (int)d;
    }

    private void Cure(CombatData data, SkillInfo skill, HurtData hd)
    {
        // Healing is stored as negative damage so that HealthChange's subtraction raises health.
        // act stays None.
        hd.damage = -(int)(GetBaseDamage(data.attack, skill) * Rand(0.9f, 1.1f));
        hd.act = ActionType.None;
    }
}
