/// <summary>
/// Raised by UIRegister with the checked name, the career, the sex (1 male, 0 female) and the QQ
/// number.
/// </summary>
public delegate void OnCreatePlayer(string name, int career, int sex, uint qq);
