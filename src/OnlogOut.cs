/*
 * Declares a parameterless callback type for log-out handling that returns nothing.
 */
using UnityEngine;

public delegate void OnLogOut();
