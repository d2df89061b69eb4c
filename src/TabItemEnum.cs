/*
 * Tab identifiers starting at 1; Pratice is implicitly 2 and Acupuncture 3.
 */
using UnityEngine;

public enum TabItemEnum
{
	Skill=1,
	Pratice,
	Acupuncture,
}
