/// <summary>
/// Raised by UILogin when the account or password input is submitted.
/// </summary>
public delegate void OnNamePwdChg();
