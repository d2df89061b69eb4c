/// <summary>
/// Equipment operation messages: each request passes a 100xx id to the base, and its response uses
/// the same last digits under 600xx, from 10019/60019 through 10027/60027. The pairs cover
/// equipping, succinct, decompose, strengthen, opening holes, adding and removing stones,
/// refreshing chips and refining. None of these constructors sets svr.
/// </summary>
[System.Serializable]
public class Equipt_Req : CmdRequest
{
	public int pid;
	public int equipid;
	///1：装备，2：卸载
	public int type;	
	public Equipt_Req():base(10019){}
}

public class Equipt_Resp : CmdResponse
{
	public int pid;

	public Equipt_Resp():base(60019){}
}

public class Succinct_Resp : CmdResponse
{
	public int uid;
	public AdProperty[] extras;//增加打造后的附加属性
	public Succinct_Resp():base(60020){}
}

public class Succinct_Req : CmdRequest
{
	public int uid;
	/// <summary>
	/// protect is an int array sent with the equipment uid; Succinct_Resp replies with the uid and
	/// a new extras array.
	/// </summary>
	public int[] protect;
	public Succinct_Req():base(10020){}
}

public class Decom_Resp : CmdResponse
{	
	public int stonenum; //获得宝石数。
	public int uid; 
	//返回装备Id
	public Decom_Resp():base(60021){}
}

public class Decom_Req : CmdRequest
{
    //需要分解的装备id
	public int[] uidlist;
	public Decom_Req():base(10021){}
}

public class Strong_Resp : CmdResponse
{
	public int uid;
	public bool success;
	public int strongLevel;//强化后的等级
	public int coin;
	public int withluck;
	
	public Strong_Resp():base(60022){}
}

public class Strong_Req : CmdRequest
{
	public int uid;
	public int withluck;
	public Strong_Req():base(10022){}
}

public class OpenHole_Resp : CmdResponse
{
	public int uid;
	public int hole;
	public bool success;
	
	public OpenHole_Resp():base(60023){}
}

public class OpenHole_Req : CmdRequest
{
	public int uid;
	public OpenHole_Req():base(10023){}
}

public class AddStone_Resp : CmdResponse
{
	public int uid;//装备的Id
	
	public AddStone_Resp():base(60024){}
}

public class AddStone_Req : CmdRequest
{
	public int uid;
	public int[] stones;
	
	public AddStone_Req():base(10024){}
}

public class RemoveStone_Resp : CmdResponse
{
	public int uid;//装备的Id
	public int stoneuid;//卸载宝石的Id
	public int stonenum;//卸载宝石的数量
	public int costuid;
	public int leftnum;
	public bool success;
	
	public RemoveStone_Resp():base(60025){}
}

public class RemoveStone_Req : CmdRequest
{
	public int uid;
	/// <summary>
	/// The stone is picked by pos, not by a stone uid; the reply reports what was removed through
	/// stoneuid, stonenum and leftnum.
	/// </summary>
	public int pos;
	
	public RemoveStone_Req():base(10025){}
}

public class FreshChip_Req : CmdRequest
{
	public int uid;
	/// <summary>
	/// free is an int here and in FreshChip_Resp, not a bool, so it can hold values other than 0
	/// and 1.
	/// </summary>
	public int free;
    public FreshChip_Req():base(10026){}
}

public class FreshChip_Resp : CmdResponse
{
	public int free;
	public int[] chips;
	
	public FreshChip_Resp():base(60026){}
}

public class Refining_Req : CmdRequest
{
	public int uid;
	public Refining_Req():base(10027){}
}

public class Refining_Resp : CmdResponse
{
	public int uid;
	public int attr;
	public int lv;
	public int[] chips;
	
	public Refining_Resp():base(60027){}
}
