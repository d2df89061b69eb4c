/*
 * Integer-backed server status codes; a default-initialized value reads as Normal.
 */
using UnityEngine;

public enum ServerStatus:int
{
    Normal=0,
    Hot=1,
    New=2,
    Full=3
}
