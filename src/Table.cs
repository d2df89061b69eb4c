/*
 * Loads a CSV file into a dictionary keyed by integer id. Each row is turned into T by Recorder's
 * field walker and keyed by parsing its first cell with GetId. Subclasses set structLens and
 * isCompact in their constructors and may override GetId.
 */
using System.Collections.Generic;

public class Table<T> : Recorder
{
    private Dictionary<int, T> configs = new Dictionary<int, T>();
    public Dictionary<int, T> Config
    {
        get { return configs; }
        // The setter discards assignments, so Config always returns the same dictionary.
        private set { }
    }

    protected virtual int GetId(string str)
    {
        return int.Parse(str);
    }

    public override void LoadConfig(string path)
    {
        configLength = 0;
        this.path = path;

        CVSReader reader = new CVSReader();
        reader.LoadText(path,3);

        int rowCount = reader.GetRowCount();
        for (int i = 0; i < rowCount; i++)
        {
            var row = reader.GetRow(i);

            var t = (T)ConfigProcess(row, typeof(T));
            int key = GetId(row[0]);
            // Add throws on a duplicate id, and since configs is never cleared, loading the same
            // file twice throws too.
            configs.Add(key, t);
        }
    }
}
