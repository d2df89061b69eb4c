/// <summary>
/// Raised by UILogin when the remember box changes, with its new state.
/// </summary>
public delegate void OnRember(bool isChecked);
