public enum UIMailType
{
	/// <summary>
	/// Selects which mail screen to return to, starting at 1.
	/// </summary>
	UIMain=1,//返回到主界面
	UIReveive=2,//返回到收件箱
	UISend=3//发送返回到发送界面
}
