/*
 * Declares a parameterless callback type that returns nothing, for showing status.
 */
using UnityEngine;

public delegate void ShowStatusUI();
