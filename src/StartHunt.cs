/*
 * Callback type that takes an int type code and returns nothing.
 */
using UnityEngine;

public delegate void StartHunt(int type);
