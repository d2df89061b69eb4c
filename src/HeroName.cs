/*
 * Loads a line-per-name word list once, on first use of the class, into a set and answers
 * exact-match, case-sensitive membership checks.
 */
using UnityEngine;
using System.Collections.Generic;

public static class HeroName
{
	private static HashSet<string> heroSet;
	private static string wordPath;

	static HeroName()
	{
		heroSet = new HashSet<string>();
		wordPath = "Dic/HeroName";
		ReadFile(wordPath);
	}
	private static void ReadFile(string path)
	{
		TextAsset text = UnGfx.Load(path) as TextAsset;
		// Splitting on both CR and LF with RemoveEmptyEntries accepts either line ending and drops
		// blank lines; duplicate names collapse in the set.
		string[] arr = text.text.Split(new char[]{'\r','\n'}, System.StringSplitOptions.RemoveEmptyEntries);
		text = null;
		foreach(string item in arr){
			heroSet.Add(item);
		}
	}

	public static bool IsHero(string name)
	{
		return heroSet.Contains(name);
	}
}
