/// <summary>
/// 邮件附件
/// </summary>
public class MailItem
{
	public int 		goodId;   //物品id
	public int 		num;      //数量
	public bool 	bind;     //是否绑定
}

/// <summary>
/// 邮件内容 (detail part of the MailDetail reply)
/// </summary>
public class MailDetail
{
	public string 		content;  //正文
	public MailItem[] 	items;    //附件
}
