/// <summary>
/// Training messages: Exercise_Req sends a place, a period and an id list, and gets back a float
/// speed. CancelExer and ActorPra requests carry no fields, and ActorPra_Resp returns ActorPrac
/// id/prac pairs.
/// </summary>
[System.Serializable]
public class Exercise_Req : CmdRequest
{
	public int placeid; // 修炼场id
	public int period; // 修炼期限
	public int[] ids; // 修炼列表

    public Exercise_Req() : base(10056) { }
}

public class Exercise_Resp : CmdResponse
{
	public float speed; // 修炼速度
    public Exercise_Resp() : base(60056) { }
}

[System.Serializable]
public class CancelExer_Req : CmdRequest
{    
    public CancelExer_Req() : base(10057) { }
}

public class CancelExer_Resp : CmdResponse
{
    public CancelExer_Resp() : base(60057) { }
}

[System.Serializable]
public class ActorPra_Req : CmdRequest
{
    public ActorPra_Req() : base(10058) { }
}

[System.Serializable]
public class ActorPra_Resp : CmdResponse
{
	public ActorPrac[] pracs;

    public ActorPra_Resp() : base(60058) { }
}

/// <summary>
/// Same two fields as DropActorPrac in the drop payload, but this class is marked Serializable.
/// </summary>
[System.Serializable]
public class ActorPrac
{
	public int id;
	public int prac;
}
