/// <summary>
/// 阵型请求
/// </summary>
public class Formation_Req : CmdRequest
{
	public int op;
    public int curformation;
    //当前阵型
    public int levelformation;
    //选择阵型
    public int[] npos = new int[5];
    //各个位置id
	
	
    public Formation_Req() : base(10035){}
}
public class CosItem
{
	public int uid;
	public int num;		
}

/// <summary>
/// 阵型响应
/// </summary>
public class Formation_Resp : CmdResponse
{
	public int op;
    public CosItem[] items;

    public Formation_Resp() : base(60035){}
}
