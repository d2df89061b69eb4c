using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// One manifest entry: name is the lookup key, url is completed by SetFDCollection, and version
/// selects the cached copy.
/// </summary>
[System.Serializable]
public class VersionUrl
{
	public int version;
	public string url;
	public string name;
	public int lenght;
}

/// <summary>
/// Root of the manifest; serverPath is prefixed to each entry's url.
/// </summary>
[XmlRoot("FileDataCollection")]
[System.Serializable]
public class FDCollection
{
	[XmlAttribute]
	public int version;
	[XmlAttribute]
	public string serverPath;

	[XmlArray("fileList"), XmlArrayItem("file")]
	public VersionUrl[] datas;
}

public static class DownLoad
{
	public static string FilePath = null;
	static string serverPath;
	static Dictionary<string, WWW> n2wMap = new Dictionary<string, WWW>();
	public static Dictionary<string, VersionUrl> n2urlMap = new Dictionary<string, VersionUrl>();
	public static TextAsset mainTa = null;
	static int version;

	static DownLoad()
	{
		FilePath = Application.persistentDataPath + "/FileData.xml";

		string os = UnGfx.GetOS();
		if (os == "Win")
			os = "Windows";

		// Replaces the first path with a per-OS name; for example, Win becomes
		// /FileWindowsData.xml under persistentDataPath.
		FilePath = Application.persistentDataPath + string.Format("/File{0}Data.xml",os);

		CmdTable.RegisterCommand("ShowXmlVer", ShowXmlVersion);

		if (File.Exists(FilePath))
			SetFDCollection();

		Debugger.Log("DownLoad Construct");
	}

	static void ShowXmlVersion(params string[] args)
	{
		Debugger.Log("{0} version is {1}", UnGfx.GetFileName(FilePath), version);
	}

	public static VersionUrl GetVersionUrl(string name)
	{
		VersionUrl vu = null;
		n2urlMap.TryGetValue(name, out vu);
		return vu;
	}

	/// <summary>
	/// Reads the list from mainTa when it is set, else from the file at path.
	/// </summary>
	static FDCollection LoadXML(string path)
	{
		FDCollection fdc = new FDCollection();
		Type type = fdc.GetType();

		// try to get a stream.
		TextAsset ta = mainTa;
		// mainTa takes precedence over the file when set, and path is then unused.
		MemoryStream stream = new System.IO.MemoryStream(null == ta ? File.ReadAllBytes(path) : ta.bytes);

		XmlSerializer xs = new XmlSerializer(type);
		fdc = xs.Deserialize(stream) as FDCollection;

		return fdc;
	}

	public static void SetFDCollection()
	{
		FDCollection fdc = LoadXML(FilePath);

		if(null == fdc)
		{
			Debugger.LogError("Xml {0} Serialize fail", FilePath);
			return ;
		}

		serverPath = fdc.serverPath;
		version = fdc.version;

		// Each url becomes serverPath + "/" + url; for example, res and a.bundle give
		// res/a.bundle. Entries are keyed by name, so a repeated name keeps the last entry.
		foreach(VersionUrl vu in fdc.datas)
		{
			vu.url = serverPath + "/" + vu.url;

			n2urlMap[vu.name] = vu;
		}
	}

	public static bool IsDown(string name)
	{
		WWW www = GetWWW(name);
		// True only when Load has started a request for the name and that request has finished.
		return null == www ? false : www.isDone;
	}

	public static WWW GetWWW(string name)
	{
		WWW www = null;
		n2wMap.TryGetValue(name, out www);
		return www;
	}

	public static WWW Load(string name)
	{
		WWW www = null;

		// An existing request is returned as is; an unknown name logs an error and returns null
		// without storing anything.
		if (!n2wMap.TryGetValue(name, out www))
		{
			VersionUrl vu = GetVersionUrl(name);

			if (null != vu)
			{
				www = WWW.LoadFromCacheOrDownload(vu.url, vu.version);

				n2wMap.Add(name, www);
			}
			else
			{
				Debugger.LogError("Resource {0} does not exists", name);
			}
		}
		return www;
	}


    public static void Clear()
    {
        foreach (var it in n2wMap)
        {
            // Unloads each bundle together with the objects loaded from it.
            if (it.Value.assetBundle != null)
                it.Value.assetBundle.Unload(true);
        }
        n2wMap.Clear();
    }

    public static void UnLoad(string name)
    {
        // Defaults to also unloading the objects loaded from the bundle.
        UnLoad(name, true);
    }

    public static void UnLoad(string name, bool flag)
    {

        WWW www = null;
        
        if (n2wMap.TryGetValue(name, out www))
        {
            if (www.assetBundle != null)
               www.assetBundle.Unload(flag);
			n2wMap.Remove(name);
        }
    }

	public static bool FileExists(string name)
	{
		VersionUrl vu = GetVersionUrl(name);

		if(vu == null)
		{
			return false;
		}
		
		// Checks Unity's cache for this url and version without downloading.
		return Caching.IsVersionCached(vu.url, vu.version);
	}
}
