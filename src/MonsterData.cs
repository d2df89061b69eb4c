/*
 * Computes a monster's combat stats from two sources: its own row in the shared NpcData table,
 * looked up by id, and the grade values inherited from ActorData. The table is loaded from
 * TableMgr on first use and cached in a static field that every instance shares. Each stat is the
 * grade value times the table value times 0.01. Most results go through ftoi; resistance, crit,
 * dodge, armour-ignore and crit-damage stay floats.
 */
using System.Collections.Generic;
public class MonsterData : ActorData {
    public static Dictionary<int,NpcData> map = null;
    protected override void InitStatusPoint()
    {
        if(map == null)
        {
            // Loaded once and then reused by every MonsterData instance for the rest of the run.
            map = TableMgr.Instance.GetConfig<NpcData>();
        }
        // The Dictionary indexer throws KeyNotFoundException when this id has no row in the table.
        NpcData data = map[id];
        float rate = 0.01f;

        // Worked example: grade.force 200 and data.force 150 give 200 × 150 × 0.01 = 300 before
        // ftoi.
        strength = ftoi(grade.force * data.force * rate);
        endurance = ftoi(grade.endurance * data.endurance * rate);
        agile = ftoi(grade.agile * data.agile * rate);
        spirit = ftoi(grade.intelligence * data.intelligence * rate);
        will = ftoi(grade.will * data.will * rate);
        hits = ftoi(grade.hit * data.hit * rate);
        speed = ftoi(grade.speed * data.speed * rate);
        damage = ftoi(grade.attack * data.attack * rate);
        spellDamage = ftoi(grade.magicattack * data.magicattack * rate);
        defense = ftoi(grade.physicaldefense * data.physicaldefense * rate);
        spellDefense = ftoi(grade.magicdefense * data.magicdefense * rate);
        spellResistance = grade.spellresistance * data.spellresistance * rate;
        crinumber = grade.crit * data.crit * rate;
        dodge = grade.dodge * data.dodge * rate;
        ignoreArmor = grade.wreck * data.wreck * rate;
        health = ftoi(grade.life * data.life * rate);
        criDamage = grade.cridamage * data.cridamage * rate;
    }
}
