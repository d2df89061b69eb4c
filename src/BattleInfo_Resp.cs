/// <summary>
/// Response with a battle's outcome fields; its constructor passes 110003 to the base and sets svr
/// from SvrAddr.Nation.
/// </summary>
public class BattleInfo_Resp : CmdResponse
{
	public string 	win;
	public string 	lose;
	public int 		winnation;
	public int 		losenation;
	public int 		wei;
	public int 		shu;
	public int 		wu;
	public int 		maxkill;
	public bool 	stopkill;
	public bool 	bye;
	public int 		earnpoint;
	public BattleInfo_Resp():base(110003)
	{
		svr = E2I(SvrAddr.Nation);
	}
}
