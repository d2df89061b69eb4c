/// <summary>
/// 荣誉挑战战报
/// </summary>
public class FightRecord
{
	public int 		win;	//1 - 胜利
	public string 	fname;	//对手名字
}
