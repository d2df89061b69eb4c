using System;
using UnityEngine;


/// <summary>
/// Table button.
/// </summary>
[Serializable]
public class TableButton
{
	/// <summary>
	/// A matching pair of objects for the pressed and unpressed states.
	/// </summary>
	public GameObject press;
	
	public GameObject unpress;
}
