/*
 * Callback type that takes a single object argument and returns nothing.
 */
using UnityEngine;

public delegate void TimerFunc(object obj);
