using System.Collections.Generic;

/// <summary>
/// One fight to replay: both sides' fighters and resources and the combat steps, collected from
/// the reply messages until the one marked end.
/// </summary>
public class PKData
{
    public int lid;
    public FighterInfo[] left;
    public int rid;
    public FighterInfo[] right;
    public List<NationCombatData> comList = new List<NationCombatData>();
}
