/// <summary>
/// Base of the function windows that the HUD's secretary and menu buttons pop up.
/// </summary>
public class FuncUI : UIBase
{
}
