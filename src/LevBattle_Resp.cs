/// <summary>
/// Response with no fields, identified only by its id 60016.
/// </summary>
public class LevBattle_Resp : CmdResponse
{
	public LevBattle_Resp()
		: base(60016)
	{

	}
}
