/// <summary>
/// Mail messages: MailHead is the per-mail header returned in lists and in detail replies. The
/// list, detail and delete requests set svr from SvrAddr.Mail, while MailCollect_Req and all
/// responses do not. Ids run from 10045 to 10048 for requests and from 60045 to 60048 for replies.
/// </summary>
public class MailHead
{
	public int 		id;       //ID
	public int 		type;     //类型  普通，系统，财富,好友申请
	public int 		stime;    //发信时间
	public int 		rtime;    //收信时间
	public uint		from;     //发信人
	public string 	title;    //标题
	public string 	fname;    //发信人昵称
	public int 		status;   //状态
	public bool     empty; 
}

public class MailList_Req :CmdRequest
{
	public int id;
	/// <summary>
	/// id and num are sent together with no range check here; MailList_Resp returns total alongside
	/// the array of heads.
	/// </summary>
	public int num;

    public MailList_Req() : base(10045) { svr = E2I(SvrAddr.Mail); }
}

public class MailList_Resp :CmdResponse
{
	public MailHead[] mails;
	public int total;
	public MailList_Resp():base(60045){}
}

public class MailDetail_Req :CmdRequest
{
	public int id;
    public MailDetail_Req() : base(10046) { svr = E2I(SvrAddr.Mail); }
}

public class MailDetail_Resp :CmdResponse
{
	public MailHead head;
	public MailDetail detail;
	public MailDetail_Resp():base(60046){}
}

public class MailDelete_Req :CmdRequest
{
	public int id;
    public MailDelete_Req() : base(10047) { svr = E2I(SvrAddr.Mail); }
}

public class MailDelete_Resp :CmdResponse
{
	public int id;
    public MailDelete_Resp() : base(60047) { }
}

public class MailCollect_Req :CmdRequest
{
	public int[] id; // -1表示除去财富邮件外全部。
    public MailCollect_Req() : base(10048) { }
}

public class MailCollect_Resp :CmdResponse
{
	public int[] id; //失败邮件id。
    public MailCollect_Resp() : base(60048) { }
}
