/// <summary>
/// Account and session messages: creating a user, registering, logging in, choosing a server,
/// logging out, the pushed offline notice, gold queries and skey updates. Ids come from the named
/// Req and Resp constants, and constructors that take parameters copy them straight into fields.
/// CreateUser_Req, RegisterUser_Req and Login_Req set svr from SvrAddr.Login; the other
/// constructors leave svr unassigned.
/// </summary>
public class CreateUser_Req : CmdRequest
{
	public string name;
	public int career; 	
	public int sex;	 	
	public uint qq; 
	
	public CreateUser_Req(string name, int career,int sex, uint qq)
		: base(Req.CREATEUSER_REQ)
	{
		this.name = name; this.career = career; this.sex = sex; this.qq = qq;
		svr = E2I( SvrAddr.Login );
	}
}

public class CreateUser_Resp : CmdResponse
{
	public CreateUser_Resp()
		: base( Resp.CREATEUSER_RESP )
	{}
}

public class RegisterUser_Req : CmdRequest
{
	public string mail;
	public string pwd;
	
	public RegisterUser_Req(string mail, string pwd)
		: base(Req.REGISTERUSER_REQ)
	{
		this.mail = mail; this.pwd = pwd;
		svr = E2I( SvrAddr.Login );
	}
}

public class RegisterUser_Resp : CmdResponse
{
	public RegisterUser_Resp()
		: base( Resp.REGISTERUSER_RESP )
	{}
}

public class Login_Req : CmdRequest 
{
	public uint qq;
	public byte[] pwd;
	public int version;
	
	public Login_Req(uint qq, byte[] pwd)
	: base(Req.LOGIN_REQ)
	{
		this.qq = qq; this.pwd = pwd; 
		World w = World.GetWorld();
		// version is filled at construction from the object World.GetWorld() returns, so that
		// object must be available before a Login_Req is created.
		version = w.GetVersionCode( );

		svr = E2I( SvrAddr.Login );
	}
	
	private byte I2B( int i ){ return (byte)i; }
}
public class Svr2Uin
{
	public int id;
	public uint uin;
	
	/// <summary>
	/// Both fields are set to zero, which matches their default values.
	/// </summary>
	public Svr2Uin(){this.id=0; this.uin=0;}
	
}
public class Login_Resp : CmdResponse
{
	public Svr2Uin[] account;
		
	public Login_Resp() : base( Resp.LOGIN_RESP ){
	}
}
public class ChooseServer_Req : CmdRequest
{
	public uint qq;
	public byte[] sig;
	public byte[] skey;
	public int channel;
	
	/// <summary>
	/// Only a parameterless constructor exists, so qq, sig, skey and channel stay 0 or null until
	/// the caller sets them.
	/// </summary>
	public ChooseServer_Req()
		: base(Req.CHOSESVR_REQ)
	{
	}
}
public class ChooseServer_Resp : CmdResponse
{
	public ChooseServer_Resp()
		: base(Resp.CHOSESVR_RESP){
	}
}
public class LogOut_Req : CmdRequest
{
	public LogOut_Req()
	: base(Req.LOGOUT_REQ)
	{
	}
}

public class LogOut_Resp : CmdResponse
{
	public LogOut_Resp()
	: base(Resp.LOGOUT_RESP)
	{
	}
}

public class PushOffLine_Resp : CmdResponse
{
	public PushOffLine_Resp()
	: base(Resp.PUSHOFFLINE_RESP)
	{
	}
}

#region other
public class Gold_Req : CmdRequest
{
	public Gold_Req()
	: base(Req.GOLD_REQ)
	{
	}
}

public class Gold_Resp : CmdResponse
{
	public int gold;
	public Gold_Resp()
	: base(Resp.GOLD_RESP)
	{
	}
}
public class UpdateSKey_Req : CmdRequest
{
	public byte[] skey;
	/// <summary>
	/// The array is stored by reference, not copied, so later changes to the caller's array show up
	/// in this request.
	/// </summary>
	public UpdateSKey_Req(byte[] key)
	: base(Req.UPDATE_SKEY_REQ)
	{
		skey = key;
	}
}

public class UpdateSKey_Resp : CmdResponse
{
	public UpdateSKey_Resp()
	: base(Resp.UPDATE_SKEY_RESP)
	{
	}
}
#endregion //other
