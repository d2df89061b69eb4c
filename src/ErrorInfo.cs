/// <summary>
/// 错误码表(Config/ErrorInfo)的一行.
/// </summary>
public class ErrorInfo
{
	public int id;

	public string info;
}
