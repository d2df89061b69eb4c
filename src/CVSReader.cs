using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads a table text from Resources (Config/&lt;Type&gt;, a .txt/.csv/.bytes file). Layout: one row
/// per line, cells separated by a TAB character ('\t'); the first headerRows lines (3 for the game's
/// tables: names, types, comments) are skipped, and so are blank lines. Commas stay inside a cell,
/// where they separate the items of an array. Cells are not quoted, so a cell cannot hold a tab or a
/// line break.
/// </summary>
public class CVSReader
{
    public const char separator = '\t';

    private List<string[]> rows = new List<string[]>();

    public CVSReader()
    {
    }

    /// <summary>
    /// A missing (or empty) resource throws FileNotFoundException.
    /// </summary>
    public void LoadText(string path, int headerRows)
    {
        rows.Clear();
        TextAsset ta = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        if (ta == null || ta.bytes.Length == 0)
        {
            throw new FileNotFoundException("table " + path + " does not exist");
        }
        Parse(ta.text, headerRows);
    }

    public void LoadText(string path)
    {
        LoadText(path, 3);
    }

    private void Parse(string text, int headerRows)
    {
        string[] lines = text.Split('\n');
        for (int i = headerRows; i < lines.Length; i++)
        {
            string line = lines[i].TrimEnd('\r');
            if (line.Trim().Length == 0)
            {
                continue;
            }
            rows.Add(line.Split(separator));
        }
    }

    public int GetRowCount()
    {
        return rows.Count;
    }

    public string[] GetRow(int index)
    {
        return rows[index];
    }
}
