using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Words from the Dic/Dirtyword text asset, loaded once on first access, one per line. IsDirty
/// tells whether a text contains any of them; GetCleanWord masks each one with '*'.
/// </summary>
public static class Dirtyword
{
	private static List<string> words;

	static Dirtyword()
	{
		words = new List<string>();
		TextAsset text = UnGfx.Load("Dic/Dirtyword") as TextAsset;
		string[] arr = text.text.Split(new char[]{'\r','\n'}, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string item in arr)
		{
			words.Add(item.Trim());
		}
	}

	public static bool IsDirty(string str)
	{
		foreach (string word in words)
		{
			if (word.Length > 0 && str.Contains(word))
			{
				return true;
			}
		}
		return false;
	}

	public static string GetCleanWord(string str)
	{
		foreach (string word in words)
		{
			if (word.Length > 0 && str.Contains(word))
			{
				str = str.Replace(word, new string('*', word.Length));
			}
		}
		return str;
	}
}
