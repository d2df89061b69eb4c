/*
 * Holds the player's local save: after login it registers for the actor-list and package-data
 * responses and reads the XML save named after the login uin from persistent storage. It then
 * applies default and saved console variables. Each response updates the in-memory GameSaveInfo
 * and rewrites the whole file, but only once both parts are present. When the "encrypt" cvar is
 * on, the XML passes through AES (Rijndael) in ECB mode with PKCS7 padding and is stored as
 * Base64. The key comes from a device id kept in PlayerPrefs, so a save can only be read back with
 * the same stored id.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public delegate void LoadOffProfile();

public class GameDataCenter {
    public static GameDataCenter Instance { get; private set; }

    public event LoadOffProfile OnLoadSaveFile = delegate { };

    // Misc
    public string FileName { get; set; }
    private string xmlFile;
    public GameSaveInfo saveInfo;

    CVar useEncrypt;

    public GameDataCenter() {
        // The most recently constructed instance becomes the static Instance.
        Instance = this;
        saveInfo = new GameSaveInfo();
        saveInfo.actorData = null;
        saveInfo.packageData = null;
        FileName = string.Empty;
    }

    public void Start() {
        SocketClient socket = SocketClient.Instance;
        socket.AddListener(new ActorList_Resp(), OnGetActorList);
        socket.AddListener(new PackageData_Resp(), OnGetPackageData);
        // Created with a default of false; Encrypt and Decrypt read it on every call, so it must
        // exist before LoadFile.
        useEncrypt = CVar.GetSafeCvar("encrypt", false);
        FileName = LoginSystem.uin.ToString();
        LoadFile();
    }

    private void LoadFile() {
        // With no file name, the method returns before SetCVars, so the cvars are neither applied
        // nor marked loaded.
        if (FileName == string.Empty) {
            return;
        }
        xmlFile = string.Format("{0}/{1}.xml", Application.persistentDataPath, FileName);
        Debugger.Log("SaveFile path: " + xmlFile);
        if (File.Exists(xmlFile)) {
            TextReader tr = new StreamReader(xmlFile, Encoding.UTF8);
            if (tr != null) {
				bool re =Load(tr.ReadToEnd());
                tr.Close();
                // An unreadable save is deleted and its data cleared, so the next complete Save
                // writes a fresh file.
                if (!re) {
                    File.Delete(xmlFile);
                    saveInfo.actorData = null;
                    saveInfo.packageData = null;
                }
            }
        } else {
            Debugger.Log("Save File not exists");
            saveInfo.actorData = null;
            saveInfo.packageData = null;
        }
        SetCVars();
    }

    private void SetCVars() {
        // Defaults are registered first; saved entries then overwrite them or create variables
        // that have no default.
        SetDefaultVars();
        if (saveInfo.cvars == null) {
            // Marked as loaded even when the save held no cvars.
            CvarTable.IsCvarLoaded = true;
            return;
        }
        foreach (var cvar in saveInfo.cvars) {
            if (cvar != null) {
                CVar t = CvarTable.GetWatchVar(cvar.name);
                if (t == null) {
                    t = CVar.GetSafeCvar(cvar.name, cvar.value, cvar.rom);
                } else {
                    t.StrValue = cvar.value;
                }
            }
        }
        Debugger.Log("Cvar is loaded");
        CvarTable.IsCvarLoaded = true;
    }

    bool GetReduceFlag() { //内存小于80m
        World world = World.GetWorld();
        // Bytes are converted to megabytes. For example, 60 MB free is under 80, so reduceMemory
        // defaults to true.
        float avaliable = world.GetAvaliableMemory() / 1048576f;
        Debugger.Log("free memory is: {0}", avaliable);
        if (avaliable < 80) {
            return true;
        } else {
            return false;
        }
    }

    private void SetDefaultVars() {
        CVar.GetSafeCvar("effect", true);
        CVar.GetSafeCvar("music", true);
        CVar.GetSafeCvar("shake", true);
        CVar.GetSafeCvar("chat", true);
        CVar.GetSafeCvar("rotate", 1);
        CVar.GetSafeCvar("hidePlayer", false);
        bool reduce = GetReduceFlag();
        CVar.GetSafeCvar("reduceMemory", reduce);
        CVar cvar = CVar.GetSafeCvar("fps", "30");
        // The frame rate is set from the fps cvar as it stands at this point, before any saved
        // values are applied.
        Application.targetFrameRate = cvar.Integer;
    }

    public void SaveCVars() {
        if (saveInfo == null) {
            return;
        }
        // Snapshots every watched cvar into the array that the serializer writes out.
        int count = CvarTable.watchVarTable.Count;
        CVarInfo[] cvars = new CVarInfo[count];
        count = 0;
        foreach (var pair in CvarTable.watchVarTable) {
            cvars[count] = new CVarInfo();
            cvars[count].name = pair.Key;
            cvars[count].value = pair.Value.StrValue;
            cvars[count].rom = pair.Value.rom;
            ++count;
        }
        saveInfo.cvars = cvars;
    }

    private void OnGetActorList(object msg) {
        ActorList_Resp resp = msg as ActorList_Resp;
        saveInfo.actorData = resp.resp;
        Save();
    }

    private void OnGetPackageData(object msg) {
        PackageData_Resp resp = msg as PackageData_Resp;
        saveInfo.packageData = resp.resp;
        Save();
    }

    public bool Load(string xml) {
        string xmlStr = xml;
        try {
            xmlStr = Decrypt(xml);
            XmlSerializer xs = new XmlSerializer(typeof(GameSaveInfo));
            StringReader sr = new StringReader(xmlStr);
            XmlTextReader xtr = new XmlTextReader(sr);
            // A null resolver stops the reader from fetching external resources referenced by the
            // XML.
            xtr.XmlResolver = null;
            saveInfo = (GameSaveInfo)xs.Deserialize(xtr);
            xtr.Close();
            sr.Close();
        }catch(Exception e){
            Debugger.LogError("decrypt failed: " + e.Message);
            saveInfo.actorData = null;
			return false;
        }
		return true;
    }

    public string GetUniqueFileName(string fullName) {
        if (!File.Exists(fullName)) {
            return fullName;
        }
        string path = Path.GetDirectoryName(fullName);
        string name = Path.GetFileNameWithoutExtension(fullName);
        string ext = Path.GetExtension(fullName);
        string m;
        int i = 1;
        // Appends an increasing number before the extension. For example, if "a.xml" exists the
        // method tries "a1.xml", then "a2.xml", until a name is free.
        do {
            m = Path.Combine(path, string.Format("{0}{1}{2}", name, i++, ext));
        } while (File.Exists(m));
        return m;
    }
    public void Save() {
        // No write happens until LoadFile has set the path.
        if (xmlFile == null || FileName == string.Empty) {
            return;
        }
		SaveCVars();
        // Both the actor and package data must have arrived; until then only the cvar snapshot is
        // updated in memory.
        if (saveInfo != null && saveInfo.actorData != null && saveInfo.packageData  != null) {
            XmlSerializer xs = new XmlSerializer(typeof(GameSaveInfo));
            saveInfo.time = DateTime.Now;
            StringWriter sw = new StringWriter();
            xs.Serialize(sw, saveInfo);
            string str = Encrypt(sw.ToString());
            // Passing false overwrites the whole file rather than appending to it.
            TextWriter tw = new StreamWriter(xmlFile, false, Encoding.UTF8);
            tw.Write(str);
            tw.Flush();
            tw.Close();
        }
    }

    void SendMsg(CmdRequest msg) {
    }

    public void SendProtolData() {
    }

    public string GetUUID() {
        // The first stored value is kept permanently, so the key stays stable even if the device
        // identifier reported later changes.
        string uid = PlayerPrefs.GetString("uid", SystemInfo.deviceUniqueIdentifier);
        PlayerPrefs.SetString("uid", uid);
        PlayerPrefs.Save();
        return uid;
    }

    private byte[] GetDeviceUid() {
        string deviceUid = GetUUID();
        // Rijndael accepts 16-, 24- or 32-byte keys; ASCII gives one byte per character, so the id
        // is capped at 32 bytes.
        if (deviceUid.Length > 32) {
            deviceUid = deviceUid.Substring(0, 32);
        }
        return Encoding.ASCII.GetBytes(deviceUid);
    }

    public string Encrypt(string toEncrypt) {
        if (useEncrypt.Boolean == false) {
            return toEncrypt;
        }
        byte[] key = GetDeviceUid();
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = key;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public string Decrypt(string toDecrypt) {
        if (useEncrypt.Boolean == false) {
            return toDecrypt;
        }
        byte[] key = GetDeviceUid();
        // Invalid Base64 or padding throws here, and Load catches it.
        byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = key;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return Encoding.UTF8.GetString(resultArray);
    }
}
