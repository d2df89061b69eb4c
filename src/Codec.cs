/*
 * Builds and holds, for each message type, tables that map every serialized field name to a
 * one-character code and back, so messages can be packed with short keys. The tables come from
 * three places: the XML resource read by Load, the hand-written entry in Start, or LookUp. LookUp
 * walks a type's fields by reflection and hands out codes in order, starting at '#'. StartCoding
 * collects the CmdRequest subtypes and registers console commands. Those commands run that walk,
 * print enum listings, or write both tables to XML through Save, whose layout Load reads back.
 * ShutDown empties both tables.
 */
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

public static class Codec
{
	/// <summary>
	/// These are the XML shapes used by Save and Load. One pair is one table entry, and one data
	/// item is one type's table, named by its full type name. The root holds the name-to-code
	/// tables and the code-to-name tables.
	/// </summary>
	[Serializable]
	public class AbrPair
	{
		public string key;
		public string value;
	}

	[Serializable]
	public class AbrCodeData
	{
		public string type;
		public AbrPair[] kvp;
	}

	[Serializable]
	public class AbrCodeDatas
	{
		public AbrCodeData[] abrItems;
		public AbrCodeData[] unabrItems;
	}

	/// <summary>
	/// Public and private instance fields are included, so private fields and auto-property backing
	/// fields are coded as well.
	/// </summary>
	const BindingFlags FieldBindingFlags = (BindingFlags)(BindingFlags.Public | BindingFlags.NonPublic |
			BindingFlags.Instance |
			BindingFlags.GetField | BindingFlags.SetField);

	/// <summary>
	/// Per type, maps a field name to its code; MsgPackProtocol reads it when encoding.
	/// </summary>
	public static Dictionary<Type, Dictionary<string, string>> abrMap = new Dictionary<Type, Dictionary<string, string>>();
	/// <summary>
	/// Per type, maps a code back to its field name; MsgPackProtocol reads it when decoding.
	/// </summary>
	public static Dictionary<Type, Dictionary<string, string>> unabrMap = new Dictionary<Type, Dictionary<string, string>>();

	/// <summary>
	/// StartCoding fills this, and CodingAll, Coding and CodingNum read it, so they need
	/// StartCoding to have run first. ShutDown sets it back to null.
	/// </summary>
	static Type[] cmdTypes = null;

	public static void Start()
	{
		// Load never replaces an existing table, so if Start runs first this entry wins over a
		// CmdResponse item in the file. If Start runs after Load, the indexer overwrites the
		// file's entry.
		unabrMap [typeof(CmdResponse)] = new Dictionary<string, string> () {
			{ "#", "svr" },
			{ "$", "cmd" },
			{ "%", "uin" },
			{ "&", "seq" },
			{ "'", "errno" },
		};
	}

	static void Save(params string[] args)
	{
		XmlSerializer s = new XmlSerializer (typeof(AbrCodeDatas));
		AbrCodeDatas m = new AbrCodeDatas ();
		// Each array gets one slot per type, filled in dictionary order by the loop below it.
		m.abrItems = new AbrCodeData[abrMap.Count];
		m.unabrItems = new AbrCodeData[unabrMap.Count];

		int i = 0;
		foreach (var abrKvp in abrMap)
		{
			m.abrItems [i] = new AbrCodeData ();
			m.abrItems [i].type = abrKvp.Key.FullName;

			Dictionary<string, string> kvp = abrKvp.Value;
			m.abrItems [i].kvp = new AbrPair[kvp.Count];
			int j = 0;
			foreach (var value in kvp)
			{
				m.abrItems [i].kvp [j] = new AbrPair ();
				m.abrItems [i].kvp [j].key = value.Key;
				m.abrItems [i].kvp [j].value = value.Value;
				j++;
			}

			i++;
		}

		i = 0;
		foreach (var unAbrKvp in unabrMap)
		{
			m.unabrItems [i] = new AbrCodeData ();
			m.unabrItems [i].type = unAbrKvp.Key.FullName;

			Dictionary<string, string> kvp = unAbrKvp.Value;
			m.unabrItems [i].kvp = new AbrPair[kvp.Count];
			int j = 0;
			foreach (var value in kvp)
			{
				m.unabrItems [i].kvp [j] = new AbrPair ();
				m.unabrItems [i].kvp [j].key = value.Key;
				m.unabrItems [i].kvp [j].value = value.Value;
				j++;
			}

			i++;
		}

		StringWriter sw = new StringWriter ();
		s.Serialize (sw, m);

		// Overwrites Abr.xml under Application.dataPath, written as UTF-16. Load reads the same
		// file through the resource path Xml/Abr.
		string filePath = Application.dataPath + "/Resources/Xml/Abr.xml";
		using (TextWriter writer = new StreamWriter (filePath, false, Encoding.Unicode))
		{
			writer.Write (sw.ToString ());
			writer.Flush ();
			writer.Close ();
		}
	}

	public static void Load(Type[] types)
	{
		TextAsset abr = (TextAsset)UnGfx.Load ("Xml/Abr", typeof(TextAsset));
		var xmlSerializer = new XmlSerializer (typeof(AbrCodeDatas));
		var textReader = new StringReader (abr.ToString ());
		var reader = new XmlTextReader (textReader);
		AbrCodeDatas map = (AbrCodeDatas)xmlSerializer.Deserialize (reader);
		reader.Close ();
		textReader.Close ();

		Dictionary<string, Type> typeMap = new Dictionary<string, Type> ();
		foreach (var type in types)
		{
			// Add throws if two of the given types share a full name.
			typeMap.Add (type.FullName, type);
		}

		foreach (var kvpp in map.abrItems)
		{
			// A type name not in the given list is logged and skipped.
			if (!typeMap.ContainsKey (kvpp.type))
			{
				Debugger.Log ("type not exists: {0}", kvpp.type);
				continue;
			}
			Type type = typeMap [kvpp.type];

			Dictionary<string, string> kvp = new Dictionary<string, string> ();
			foreach (var v in kvpp.kvp)
			{
				// A repeated key within one item makes Add throw, which stops the load part way.
				kvp.Add (v.key, v.value);
			}

			// An existing table is kept and the file's copy is only warned about.
			if (abrMap.ContainsKey (type))
			{
				Debugger.LogWarning ("{0} already exists in abrMap", type.FullName);
			}
			else
			{
				abrMap.Add (type, kvp);
			}
		}

		foreach (var kvpp in map.unabrItems)
		{
			// As for abrItems, a type name not in the given list is skipped.
			if (!typeMap.ContainsKey (kvpp.type))
			{
				continue;
			}
			Type type = typeMap [kvpp.type];

			Dictionary<string, string> kvp = new Dictionary<string, string> ();
			foreach (var v in kvpp.kvp)
			{
				kvp.Add (v.key, v.value);
			}

			if (unabrMap.ContainsKey (type))
			{
				Debugger.LogWarning ("{0} already exists in unabrMap", type.FullName);
			}
			else
			{
				unabrMap.Add (type, kvp);
			}
		}

		abr = null;
		typeMap.Clear ();
	}

	public static void ShutDown()
	{
		abrMap.Clear ();
		unabrMap.Clear ();

		cmdTypes = null;
	}

	public static void StartCoding()
	{
		// Only types in the executing assembly are searched.
		Assembly asm = Assembly.GetExecutingAssembly ();
		Type[] types = asm.GetTypes ();
		cmdTypes = FindCmdTypes (types);

		CmdTable.RegisterCommand ("CodingAll", CodingAll);
		CmdTable.RegisterCommand ("Coding", Coding);
		CmdTable.RegisterCommand ("CodingNum", GenCmdNum);
		CmdTable.RegisterCommand ("SaveCodec", Save);
	}

	static Type[] FindCmdTypes(Type[] types)
	{
		Type cmdType = typeof(CmdRequest);
		List<Type> list = new List<Type> ();

		foreach (var type in types)
		{
			// Keeps every subtype of CmdRequest, response subtypes included, but not the two base
			// classes themselves.
			if (cmdType.IsAssignableFrom (type) && type != typeof(CmdRequest) && type != typeof(CmdResponse))
			{
				list.Add (type);
			}
		}

		return list.ToArray ();
	}

	static void GenCmdNum(params string[] args)
	{
		Type resType = typeof(CmdResponse);
		List<Type> reqList = new List<Type> ();
		foreach (var cls in cmdTypes)
		{
			// Response subtypes are left out, so both enums are numbered from the request list
			// alone.
			if (!resType.IsAssignableFrom (cls))
			{
				reqList.Add (cls);
			}
		}

		// Numbers follow cmdTypes order. The nth request gets 10000+n in Req, and 60000+n in Resp
		// under the part of its name before the first underscore. For example, Login_Req gives
		// LOGIN_REQ = 10001 and LOGIN_RESP = 60001.
		int index = 10001;
		Debugger.Log ("public enum Req");
		Debugger.Log ("{");
		foreach (var cls in reqList)
		{
			Debugger.Log ("\t {0} = {1},", cls.Name.ToUpper (), index);
			++index;
		}
		Debugger.Log ("};");

		index = 60001;
		Debugger.Log ("public enum Resp");
		Debugger.Log ("{");
		foreach (var cls in reqList)
		{
			// A request name with no underscore gives -1 here, and Substring then throws.
			int reqPos = cls.Name.IndexOf ("_");
			string reqName = cls.Name.Substring (0, reqPos);
			reqName += "_RESP";
			Debugger.Log ("\t {0} = {1},", reqName.ToUpper (), index);
			++index;
		}
		Debugger.Log ("};");
	}


    static char AddChar(char c)
    {
		c++;
		return c;
	}

    /// <summary>
    /// Auto-property backing fields are named &lt;Name&gt;k__BackingField, and this returns Name so
    /// the table holds the property name. A name with nothing between &lt; and &gt; is kept
    /// unchanged.
    /// </summary>
    static string GetFiledName(FieldInfo f)
    {
		string name = f.Name;
		int idx = -1;
		if (name [0] == '<') {
			if ((idx = name.IndexOf ('>')) > 1) {
				name = name.Substring (1, idx - 1);
			}
		}
		return name;
	}

    /// <summary>
    /// Gives svr, cmd, uin and seq the next four codes in that fixed order and removes them from
    /// list, so the later field walk skips them. Starting from '#', they get #, $, %, &amp;, which
    /// matches Start's table. Each of the four fields must exist; a missing one makes FindIndex
    /// return -1 and RemoveAt throw.
    /// </summary>
    static void LookUpCmdReq(Dictionary<string, string> map, ref char c, List<FieldInfo> list)
    {
		string part = new string (c, 1);
		map [part] = "svr";
		int pos = list.FindIndex (p => {
			return GetFiledName (p) == "svr";
		});
		list.RemoveAt (pos);
		c = AddChar (c);

		part = new string (c, 1);
		map [part] = "cmd";
		pos = list.FindIndex (p => {
			return GetFiledName (p) == "cmd";
		});
		list.RemoveAt (pos);
		c = AddChar (c);

		part = new string (c, 1);
		map [part] = "uin";
		pos = list.FindIndex (p => {
			return GetFiledName (p) == "uin";
		});
		list.RemoveAt (pos);
		c = AddChar (c);

		part = new string (c, 1);
		map [part] = "seq";
		pos = list.FindIndex (p => {
			return GetFiledName (p) == "seq";
		});
		list.RemoveAt (pos);
		c = AddChar (c);
	}

    /// <summary>
    /// Adds errno after the four request fields, so when c starts at '#' it gets the apostrophe, as
    /// in Start.
    /// </summary>
    static void LookUpCmdResp(Dictionary<string, string> map, ref char c, List<FieldInfo> list)
    {
		LookUpCmdReq (map, ref c, list);

		string part = new string (c, 1);
		map [part] = "errno";
		int pos = list.FindIndex (p => {
			return GetFiledName (p) == "errno";
		});
		list.RemoveAt (pos);
		c = AddChar (c);
	}

    /// <summary>
    /// Builds both tables for t, then recurses into every field type, or array element type, that
    /// is neither primitive nor string. With flag true each type is coded once. With flag false the
    /// type is coded again and its tables are also printed as XML.
    /// </summary>
    public static void LookUp(Type t, bool flag)
    {
		// With flag false a type is coded again, but one still being walked (its table empty) stops.
		if (abrMap.ContainsKey (t) && (flag == true || abrMap [t].Count == 0))
			return;

		FieldInfo[] fs = t.GetFields (FieldBindingFlags);
		List<FieldInfo> list = new List<FieldInfo> (fs);
		// Codes are single characters counting up from '#'. For example, a request type's first
		// own field after the four header fields gets the apostrophe, which is '#' plus 4.
		char c = '#';
		Dictionary<string, string> map = new Dictionary<string, string> ();

		// Responses are checked first because every CmdResponse is also a CmdRequest.
		if (typeof(CmdResponse).IsAssignableFrom (t))
		{
			LookUpCmdResp (map, ref c, list);
			fs = list.ToArray ();
		}
		else if (typeof(CmdRequest).IsAssignableFrom (t))
		{
			LookUpCmdReq (map, ref c, list);
			fs = list.ToArray ();
		}

		// The tables are stored before the fields are walked, so a type that contains itself stops here.
		unabrMap [t] = map;
		Dictionary<string, string> abr = new Dictionary<string, string> ();
		abrMap [t] = abr;

		for (int i = 0; i < fs.Length; i++)
		{
			FieldInfo f = fs [i];
			string fname = GetFiledName (f);
			string part = new string (c, 1);
			map [part] = fname;

			// Once c reaches 127 it stops advancing, so every later field lands on the same key
			// and overwrites the one before it.
			if (c < 127)
			{
				c = AddChar (c);
			}
			else
			{
				Debugger.LogError("too many members in {0}", t.FullName);
			}

			// An array of a class type is walked through its element type.
			var current = f.FieldType;
			if (current.IsArray)
				current = current.GetElementType();

			if (!current.IsPrimitive && !current.Equals(typeof(string)))
				LookUp(current, flag);
		}

		// The name-to-code table is filled only after the walk, by inverting map, so it stays
		// empty while the type is in progress.
		foreach (var kvp in map)
			abr [kvp.Value] = kvp.Key;
		Show (t, map);

		if (flag == false)
		{
			Log ("---------------------------------evil speator-----------------------------------");
			Show2 (t, map);
		}
	}

    /// <summary>
    /// Codes every command type, skipping those already in abrMap.
    /// </summary>
    public static void CodingAll(params string[] args)
    {
		foreach (var cls in cmdTypes)
		{
			LookUp (cls, true);
		}
	}

    public static void Coding(params string[] args)
    {
		// Exactly two arguments are expected, and only args[1], the class name, is used. Type
		// names are lowercased before the comparison but args[1] is not, so it must be given in
		// lowercase to match.
		if (args.Length != 2)
		{
			Debugger.Log ("Coding cmd error");
			return;
		}

		Type findCls = Array.Find (cmdTypes, p => p.FullName.ToLower () == args [1] || p.Name.ToLower () == args [1]);
		if (findCls != null)
		{
			LookUp (findCls, false);
		}
		else
		{
			Debugger.Log ("{0} not find", args [1]);
		}
	}

    private static void Log(string str, params object[] param)
    {
		string msg = string.Format (str, param);
		Debug.Log (msg);
	}

    /// <summary>
    /// Used for text with literal braces, such as "{", which string.Format would reject. With a
    /// single argument, C# picks this overload over the params one.
    /// </summary>
    private static void Log(string str)
    {
		Debug.Log (str);
	}

    /// <summary>
    /// Prints C# statements that would recreate both tables for t. For example, { "#", "svr" } goes
    /// in the code table and { "svr", "#" } in the name table.
    /// </summary>
    public static void Show(Type t, Dictionary<string, string> map)
    {
		Log ("\t\t{0}.unabrMap[typeof({1})] = new Dictionary<string, string> ()", "Codec", t.FullName);
		Log ("\t\t{");
		foreach (var kvp in map)
		{
			// The braces are passed as arguments because a literal brace in the format string
			// would fail.
			Log ("\t\t\t{0}\"{1}\", \"{2}\"{3}", "{", kvp.Key, kvp.Value, "},");
		}
		Log ("\t\t};");

		Log ("\t\t{0}.abrMap[typeof({1})] = new Dictionary<string, string> ()", "Codec", t.FullName);
		Log ("\t\t{");
		foreach (var kvp in map)
		{
			Log ("\t\t\t{0}\"{1}\", \"{2}\"{3}", "{", kvp.Value, kvp.Key, "},");
		}
		Log ("\t\t};");
	}

    /// <summary>
    /// Escapes the string only when it is exactly one of these single characters, which covers
    /// one-character codes such as &amp; for seq.
    /// </summary>
    private static string Amp(string str)
    {
		if (str == "&")
			str = "&amp;";
		else if (str == "<")
			str = "&lt;";
		else if (str == ">")
			str = "&gt;";
		else if (str == "\"")
			str = "&quot;";
		else if (str == " ")
			str = "&nbsp;";
		return str;
	}

    /// <summary>
    /// Prints t's two tables as XML fragments in the same element layout Save writes.
    /// </summary>
    public static void Show2(Type t, Dictionary<string, string> map)
    {
		Log ("  <abrItems>");
		Log ("    <AbrCodeData>");
		Log ("      <type>{0}</type>", t.FullName);
		Log ("      <kvp>");

		foreach (var kvp in map)
		{
			Log ("        <AbrPair>");
			Log ("          <key>{0}</key>", Amp (kvp.Value));
			Log ("          <value>{0}</value>", Amp (kvp.Key));
			Log ("        </AbrPair>");
		}

		Log ("      </kvp>");
		Log ("    </AbrCodeData>");
		Log ("  </abrItems>");

		Log ("  <unabrItems>");
		Log ("    <AbrCodeData>");
		Log ("      <type>{0}</type>", t.FullName);
		Log ("      <kvp>");

		foreach (var kvp in map)
		{
			Log ("        <AbrPair>");
			Log ("          <key>{0}</key>", Amp (kvp.Key));
			Log ("          <value>{0}</value>", Amp (kvp.Value));
			Log ("        </AbrPair>");
		}

		Log ("      </kvp>");
		Log ("    </AbrCodeData>");
		Log ("  </unabrItems>");
	}
}
