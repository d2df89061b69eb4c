/// <summary>
/// Table of BattleFormation rows whose first nested struct array gets five elements.
/// </summary>
public class FormationTable : Table<BattleFormation>
{
    public FormationTable()
    {
        structLens = new int[] { 5 };
    }
}
