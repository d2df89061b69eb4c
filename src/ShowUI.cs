/*
 * Callback type that takes a bool flag and returns a UIBase instance.
 */
using UnityEngine;

public delegate UIBase ShowUI(bool flag);
