using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class UpdateTests : IDisposable
{
    /// <summary>
    /// The client's download hosts are the server stand-in's file server, through http_proxy; set
    /// before the first request of the process, so every test's downloads stay on this machine.
    /// </summary>
    [ModuleInitializer]
    internal static void UseLoopbackProxy()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port);
        free.Stop();
    }

    string served;
    FsmString crcStr = new FsmString(), msgStr = new FsmString();
    PlayMakerFSM fsm;

    public void Dispose()
    {
        FileServer.StartAtProxy().Folder = Path.Combine(AppContext.BaseDirectory, "Files");
        EngineHost.DataPath = null;
    }

    /// <summary>
    /// The Login scene with the device's answers changed; the file server serves a folder of its own.
    /// </summary>
    void Boot(params string[] device)
    {
        Game.Boot();
        File.AppendAllLines(Path.Combine(Application.persistentDataPath, "device.txt"), device);
        FileServer.StartAtProxy().Folder = served = Path.Combine(Application.persistentDataPath, "served");
    }

    void Serve(string path, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path = Path.Combine(served, path)));
        File.WriteAllBytes(path, data);
    }

    static string Crc(byte[] data)
    {
        string f = Path.GetTempFileName();
        File.WriteAllBytes(f, data);
        return ((uint)MgLib.CRC32_FileCheckSum(f)).ToString("X8");
    }

    /// <summary>
    /// A client of size bytes, and the MGPATCH1 patch that appends size bytes to old.
    /// </summary>
    static byte[] Client(byte[] old, int size, out byte[] patch)
    {
        byte[] tail = new byte[size];
        new System.Random(size + old.Length).NextBytes(tail);
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        w.Write(Encoding.ASCII.GetBytes("MGPATCH1"));
        w.Write((byte)'C'); w.Write(0); w.Write(old.Length);
        w.Write((byte)'A'); w.Write(size); w.Write(tail);
        patch = m.ToArray();
        return old.Concat(tail).ToArray();
    }

    /// <summary>
    /// The Login scene's update states: fetch crcfile.xml, open the loading screen, download; a
    /// failed download leads to "Failed". The version string is the server's version file.
    /// </summary>
    void StartUpdate(int serverVersion, params string[] crcs)
    {
        Serve("Unity/Android/crcfile.xml", Encoding.UTF8.GetBytes("<FileListData><fileList>" + string.Concat(crcs.Select(c =>
            "<CRCFile><name>" + c.Split(' ')[0] + "</name><crc>" + c.Split(' ')[1] + "</crc></CRCFile>")) + "</fileList></FileListData>"));
        FsmString version = "<file><client>" + serverVersion + "</client></file>";
        FsmObject ui = new FsmObject();
        fsm = new GameObject("Update").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Crc", new DownloadCRCFile { plat = "Android", versionStr = version, crcStr = crcStr }).Transitions[Fsm.FinishedEvent] = "Ui";
        fsm.Fsm.AddState("Ui", new CreateLoadingUI { LoadingUI = ui }).Transitions[Fsm.FinishedEvent] = "Apk";
        fsm.Fsm.AddState("Apk", new DownApk { LoadingUI = ui, crcStr = crcStr, versionStr = version, msgStr = msgStr,
            downloadFail = new FsmEvent("Fail") }).Transitions["Fail"] = "Failed";
        fsm.Fsm.AddState("Failed");
    }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<MessageBox>().Any(b => b.text.text == text);
    }

    /// <summary>
    /// Waits for the install question, accepts it and returns the package the device installs.
    /// </summary>
    static byte[] Install()
    {
        Assert.True(EngineHost.RunUntil(() => Shows("点击确定后,开始准备安装文件,请耐心等待！"), 150), Game.Log.ToString());
        LoginScene.Type("click Single/Ok");
        return File.ReadAllBytes(Regex.Match(Game.Log.ToString(), @"Device: InstallApk\((.*)\)").Groups[1].Value);
    }

    [Fact]
    public void MusicOfTheRegionalMapLoadsByNameFromTheBundleList()
    {
        Game.Boot();
        FileServer.StartAtProxy();
        Caching.CleanCache();
        Application.LoadLevel("RegionalMap");
        Assert.True(EngineHost.RunUntil(() => DownLoad.IsDown("RegionMp3"), 150), Game.Log.ToString());
        Assert.IsType<AudioClip>(DownLoad.GetWWW("RegionMp3").assetBundle.mainAsset);
        Assert.True(DownLoad.FileExists("RegionMp3"));
        DownLoad.UnLoad("RegionMp3");
        Assert.Null(DownLoad.GetWWW("RegionMp3"));
        Assert.False(DownLoad.FileExists("NoSuchBundle"));
    }

    [Fact]
    public void UpdatePatchesTheInstalledClientTwiceChecksEachCrcAndAsksToInstall()
    {
        Boot("IsWIFIOpen=true");
        byte[] p101, p102, v100 = Client(new byte[0], 30000, out p101), v101 = Client(v100, 20000, out p101), v102 = Client(v101, 20000, out p102);
        Serve("installed", v100);
        EngineHost.DataPath = Path.Combine(served, "installed");
        Serve("pkg/101/_1.patch", p101);
        Serve("pkg/102/_1.patch", p102);
        StartUpdate(102, "c_100_1.apk " + Crc(v100), "c_101_1.patch -", "c_101_1.apk " + Crc(v101), "c_102_1.patch -", "c_102_1.apk " + Crc(v102));

        Assert.Equal(v102, Install());
        Assert.Equal("100%", LoadSourceUI.Instance.lblPercent.text);
    }

    [Fact]
    public void AClientWithAWrongCrcIsRefusedAndTheNextDownloadResumesFromItsPartialFile()
    {
        Boot("IsWIFIOpen=true");
        byte[] unused, v102 = Client(new byte[0], 60000, out unused);
        Serve("pkg/102/_1.apk", v102);
        StartUpdate(102, "c_102_1.apk 00000000");
        Assert.True(EngineHost.RunUntil(() => fsm.Fsm.ActiveState?.Name == "Failed", 150), Game.Log.ToString());
        Assert.Equal("客户端文件下载失败，请重新下载", msgStr.Value);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.apk"));

        // The client's file name comes from its request; half of it is already on the device.
        string product = Regex.Match(Game.Log.ToString(), @"/pkg/102/(\w+)_1\.apk").Groups[1].Value;
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, product + "_102_1.dat"), v102.Take(25000).ToArray());
        crcStr.Value = crcStr.Value.Replace("00000000", Crc(v102));
        fsm.Fsm.SetState("Apk");
        Assert.Equal(v102, Install());
        Assert.Contains("bytes=25000-", Game.Log.ToString());
    }

    [Fact]
    public void WifiAndCardChecksWarnFirstAndALowCardSendsEquipFail()
    {
        Boot("GetSDCardFreeSize=1024");
        fsm = new GameObject("Checks").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Net", new CheckNet()).Transitions[Fsm.FinishedEvent] = "Card";
        fsm.Fsm.AddState("Card", new CheckEquip { EquipFail = new FsmEvent("EquipFail") }).Transitions["EquipFail"] = "NoCard";
        fsm.Fsm.AddState("NoCard");
        EngineHost.RunFrames(2);
        Assert.True(Shows("你没有打开WIFI环境，是否要继续游戏"));
        LoginScene.Type("click Single/Ok");
        EngineHost.RunFrames(2);
        Assert.True(Shows("sd卡存储空间不足,导致游戏不能正常运行！"));
        LoginScene.Type("click Single/Ok");
        EngineHost.RunFrames(2);
        Assert.Equal("NoCard", fsm.Fsm.ActiveState.Name);
    }

    [Fact]
    public void DeviceCallbacksRefreshTheSessionKeyCreditAPaymentPollGoldAndQuitOnTheBackKey()
    {
        Game.Login();
        GameObject world = GameObject.FindGameObjectWithTag("World");
        world.SendMessage("ExchangeSigSuccess");
        Game.WaitFor("Update skey: 0");

        int gold = ActorManager.Instance.Gold;
        world.SendMessage("OnPayGameServiceSuccess", "60");
        Assert.Equal(gold + 60, ActorManager.Instance.Gold);
        int asked = Regex.Matches(Game.Log.ToString(), "Request my gold info").Count;
        world.SendMessage("PayGameServiceFailure", "支付失败");
        Assert.True(Shows("支付失败"));
        EngineHost.RunFrames(151);
        Assert.Equal(asked + 1, Regex.Matches(Game.Log.ToString(), "Request my gold info").Count);

        world.SendMessage("OnQuitClick", "back");
        EngineHost.Step();
        Assert.False(EngineHost.HasQuit);
        world.SendMessage("OnQuitClick", "back");
        Assert.True(EngineHost.HasQuit);
    }
}
