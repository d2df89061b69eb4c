/// <summary>
/// Callback signature that passes one int index to its handler.
/// </summary>
public delegate void OnNpcDlgItemClick(int index);
