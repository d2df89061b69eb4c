/*
 * Loads data tables into one map keyed by the closed Table<T> type, so GetTable<T> and
 * GetConfig<T> can look them up by row type. LoadTables first instantiates each given Recorder
 * subclass, keyed by its direct base type and loaded from a path built from that type's name. It
 * then calls Load, which reads an XML list of type and path pairs and builds a Table<T> for each
 * through reflection. Load failures, including a key already in the map, are logged and the
 * earlier entry is kept.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;
using Object = UnityEngine.Object;

public class TableMgr
{
    #region build table
    /// <summary>  
    /// 物体类  
    /// </summary>  
    [Serializable]
    public class TableItem
    {
        /// <summary>  
        /// 名字  
        /// </summary>  
        public string type;
        public string path;
    }
    /// <summary>  
    /// 物体集  
    /// </summary>  
    [Serializable]
    public class TableItems
    {
        /// <summary>  
        /// 物体  
        /// </summary>  
        public TableItem[] tableItems;
    }


    public TableMgr()
    {
        TableMgr.Instance = this;
    }

    public static TableMgr Instance { get; private set; }

    /// <summary>  
    /// 创建一个Table  
    /// </summary>  
    object CreateTable(string typeName, string path)
    {
        Type tableType = Type.GetType(typeName);//找到这个类型，这里就和配置文件里面的name相对应  

        Type genericType = typeof(Table<>);//创建一个table  
        // MakeGenericType turns the resolved row type, say DungeonData, into Table<DungeonData>,
        // which is also the key GetTable<DungeonData> looks up.
        Type type = genericType.MakeGenericType(new Type[] { tableType });
        Recorder table = Activator.CreateInstance(type) as Recorder;

        try
        {
            table.LoadConfig(path);//加载配置文件  
            map.Add(table.GetType(), table);
        }
        catch(Exception ex)
        {
            Debugger.LogError("Load Table {0} failed, exception is: {1}", path, ex.ToString());
        }
        // The instance is returned even when loading or registering it failed.
        return table;
    }

    public void ShutDown()
    {
        map.Clear();
    }

    public Table<T> GetTable<T>()
    {
        Type t = typeof(Table<T>);

        Recorder table = null;
        map.TryGetValue(t, out table);
        if (table == null)
        {
            Debugger.LogError("Table {0} does not exists, do you upload it or configure it in xml", t.Name);
        }
        // Logs and returns null when the table was never registered.
        return ((object)table as Table<T>);
    }

    /// <summary>  
    /// 获取数据  
    /// </summary>  
    public Dictionary<int, T> GetConfig<T>()
    {
        Type t = typeof(Table<T>);
        Recorder recorder = null;
        map.TryGetValue(t, out recorder);
        if (recorder!=null)
        {
            Table<T> table = ((object)recorder as Table<T>);
            return table.Config;
        }
        Debugger.LogError("Config {0} does not exists, do you upload it or configure it in xml", typeof(T).Name);
        return null;
    }


    #region 生成Xml文件(在制作时用来生成Table的xml格式)

    /// <summary>  
    ///生成xml文件  
    /// </summary>  
    void Save()
    {
        XmlSerializer xs = new XmlSerializer(typeof(TableItems));
        TableItems tableItems = new TableItems();
        tableItems.tableItems = new TableItem[1];

        tableItems.tableItems[0] = new TableItem();
        tableItems.tableItems[0].type = "DungeonData";
        tableItems.tableItems[0].path = "Config/DungeonData";

        StringWriter writer = new StringWriter();
        xs.Serialize(writer, tableItems);

        string path = UnityEngine.Application.dataPath + "/Resources/Xml/Table.xml";

        // Overwrites any existing file and writes UTF-16 text.
        System.IO.TextWriter tw = new System.IO.StreamWriter(path, false, Encoding.Unicode);

        tw.Write(writer.ToString());
        tw.Flush();
        tw.Close();


    }
    #endregion

    #region 读取Xml文件
    /// <summary>  
    ///读取xml文件  
    /// </summary>  
    void Load()
    {
        // Reads the asset named Xml/Table, the same name Save writes under Resources, as a list of
        // TableItem entries.
        UnityEngine.TextAsset textAsset = (UnityEngine.TextAsset)UnGfx.Load("Xml/Table", typeof(UnityEngine.TextAsset));

        XmlSerializer xs = new XmlSerializer(typeof(TableItems));
        StringReader sr = new StringReader(textAsset.ToString());
        XmlTextReader xtr = new XmlTextReader(sr);
        // With no resolver, the reader does not fetch external DTDs or entities that the XML
        // refers to.
        xtr.XmlResolver = null;
        TableItems tableItems = (TableItems)xs.Deserialize(xtr);
        xtr.Close();
        sr.Close();

        foreach (TableItem item in tableItems.tableItems)
        {
            CreateTable(item.type, item.path);
        }

        textAsset = null;
         
    }
    #endregion

    //从自动生成的自定义的class查找。  
    Type[] FindTableTypes(Type[] types)
    {
        Type baseType = typeof(Recorder);
        List<Type> lsType = new List<Type>();
        foreach (Type t in types)
        {
            // Keeps only types assignable to Recorder, leaving out Recorder itself and the open
            // Table<> definition, which Activator cannot instantiate.
            if (baseType.IsAssignableFrom(t) && t != typeof(Recorder) && t!=typeof(Table<>))
            {
                lsType.Add(t);
            }
        }

        return lsType.ToArray();
    }

    public string GetCustomPath(Type t)
    {
        string s = t.ToString();
        int first = s.IndexOf('[');
        int last = s.IndexOf(']');

        // Takes the text between the first pair of brackets in the type name: Table`1[DungeonData]
        // gives DungeonData and the path Config/DungeonData.
        s = s.Substring(first + 1, last - first - 1);

        return "Config/" + s;
    }

    /// <summary>  
    /// 读取数据库表  
    /// </summary>  
    /// <param name="ts">Type名</param>  
    public void LoadTables(Type[] ts)
    {
        Type[] types = FindTableTypes(ts);
        foreach (Type type in types)
        {

            Recorder recorder = Activator.CreateInstance(type) as Recorder;

            // The direct base, such as Table<DungeonData>, is the map key, so GetTable<T> finds
            // only classes that derive straight from Table<T>.
            Type genType = type.BaseType;

            string path = GetCustomPath(genType);

            try
            {
                recorder.LoadConfig(path);
                map.Add(genType, recorder);

            }
            catch (Exception ex)
            {
                Debugger.LogError("Load Table {0} failed, exception is: {1}", path, ex.ToString());
            }
        }

        // Runs after the reflected tables, so an XML entry for a type already loaded fails on
        // map.Add and is only logged.
        Load();
    }
    #endregion

    Dictionary<Type, Recorder> map = new Dictionary<Type, Recorder>();

}
