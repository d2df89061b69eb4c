/// <summary>
/// Raised by UILogin once the account and password pass its checks; pwdBoxEmpty is true when the
/// password input box itself is empty.
/// </summary>
public delegate void OnLoginClick(string account, string pwd, bool pwdBoxEmpty);
