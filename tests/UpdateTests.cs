/*
 * Drives the client's version check, patch chain, CRC checks and install prompt against a local
 * file server reached through http_proxy. Each test may point the server at its own temp folder
 * through ServeUpdate, and Dispose restores the default folder. Client builds patch data in the
 * format the updater applies, and Install reads back the package the device was asked to install.
 * Other tests cover device callbacks, free-space and Wi-Fi warnings, and bundle loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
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
        // Binding port 0 lets the OS pick a free loopback port; the listener is stopped so the
        // file server can bind that port later.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port);
        free.Stop();
    }

    /// <summary>
    /// xUnit creates a fresh instance for each test, so each test gets its own served folder.
    /// </summary>
    string served = Path.Combine(Path.GetTempPath(), "game-served-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Points the file server back at the build's Files folder, so a later test sees the
        // default content again.
        FileServer.StartAtProxy().Folder = Path.Combine(AppContext.BaseDirectory, "Files");
    }

    void Serve(string path, byte[] data)
    {
        // path is reassigned inside the call to its full location under served, and its parent
        // folders are created first.
        Directory.CreateDirectory(Path.GetDirectoryName(path = Path.Combine(served, path)));
        File.WriteAllBytes(path, data);
    }

    static string Crc(byte[] data)
    {
        // The checksum function takes a file path, so the data is written to a temp file first.
        string f = Path.GetTempFileName();
        File.WriteAllBytes(f, data);
        // Casting to uint first makes the result eight hex digits; a result of -1, for example,
        // becomes FFFFFFFF.
        return ((uint)MgLib.CRC32_FileCheckSum(f)).ToString("X8");
    }

    /// <summary>
    /// A client of size bytes more than old, and the MGPATCH1 patch that appends them to old.
    /// </summary>
    static byte[] Client(byte[] old, int size, out byte[] patch)
    {
        byte[] tail = new byte[size];
        // The seed depends only on the sizes, so the same inputs give the same client bytes.
        new System.Random(size + old.Length).NextBytes(tail);
        MemoryStream m = new MemoryStream();
        BinaryWriter w = new BinaryWriter(m);
        w.Write(Encoding.ASCII.GetBytes("MGPATCH1"));
        // The 'C' record copies old.Length bytes from offset 0, and the 'A' record appends size
        // new bytes. An old client of 1000 bytes and a size of 20000 give a 21000-byte client.
        w.Write((byte)'C'); w.Write(0); w.Write(old.Length);
        w.Write((byte)'A'); w.Write(size); w.Write(tail);
        patch = m.ToArray();
        return old.Concat(tail).ToArray();
    }

    /// <summary>
    /// The update host serves a folder of its own: its version file names serverVersion, its CRC list
    /// the given "name crc" entries.
    /// </summary>
    void ServeUpdate(int serverVersion, params string[] crcs)
    {
        Serve("Unity/Android/version.xml", Encoding.UTF8.GetBytes("<file><client>" + serverVersion + "</client></file>"));
        Serve("Unity/Android/crcfile.xml", Encoding.UTF8.GetBytes("<FileListData><fileList>" + string.Concat(crcs.Select(c =>
            "<CRCFile><name>" + c.Split(' ')[0] + "</name><crc>" + c.Split(' ')[1] + "</crc></CRCFile>")) + "</fileList></FileListData>"));
        FileServer.StartAtProxy().Folder = served;
    }

    /// <summary>
    /// The installed client of the data-old device (version 99).
    /// </summary>
    static byte[] Installed()
    {
        return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data-old", "installed.pkg"));
    }

    static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<MessageBox>().Any(b => b.text.text == text);
    }

    static bool LoginScreen()
    {
        return UnityEngine.Object.FindObjectOfType<UILogin>() != null;
    }

    /// <summary>
    /// Waits for the install question, accepts it and returns the package the device installs.
    /// </summary>
    static byte[] Install()
    {
        // Waits at most 150 frames for the install question to appear.
        Assert.True(EngineHost.RunUntil(() => Shows("点击确定后,开始准备安装文件,请耐心等待！"), 150), Game.Log.ToString());
        LoginScene.Type("click Single/Ok");
        // Reads the path that the device's InstallApk call wrote to the log.
        return File.ReadAllBytes(Regex.Match(Game.Log.ToString(), @"Device: InstallApk\((.*)\)").Groups[1].Value);
    }

    [Fact]
    public void TheLoginSceneFetchesNothingForTheServedVersionAndPatchesAnOlderClient()
    {
        Game.Boot();
        Assert.True(LoginScreen());
        // When the installed version matches the served one, the CRC list is never fetched and no
        // loading screen appears.
        Assert.DoesNotContain("crcfile.xml", Game.Log.ToString());
        Assert.Null(LoadSourceUI.Instance);

        Game.Boot("data-old");
        Assert.NotNull(LoadSourceUI.Instance);
        byte[] client = Install();
        Assert.Contains("<crc>" + Crc(client) + "</crc>", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Files/Unity/Android/crcfile.xml")));
        // The patched client must start with the installed bytes.
        Assert.Equal(Installed(), client.Take(Installed().Length));
        Assert.False(LoginScreen());
    }

    [Fact]
    public void MusicOfTheRegionalMapLoadsByNameFromTheBundleList()
    {
        Game.Boot();
        FileServer.StartAtProxy();
        // Clearing the cache forces the bundle to be downloaded.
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
        // Builds a chain of 99 to 100 to 101, each step 20000 bytes longer than the one before.
        byte[] p100, p101, v99 = Installed(), v100 = Client(v99, 20000, out p100), v101 = Client(v100, 20000, out p101);
        Serve("pkg/100/_1.patch", p100);
        Serve("pkg/101/_1.patch", p101);
        // Patch entries carry "-" in place of a CRC; only the full clients are listed with
        // checksums.
        ServeUpdate(101, "c_99_1.apk " + Crc(v99), "c_100_1.patch -", "c_100_1.apk " + Crc(v100), "c_101_1.patch -", "c_101_1.apk " + Crc(v101));
        Game.Boot("data-old");

        Assert.Equal(v101, Install());
        Assert.Equal("100%", LoadSourceUI.Instance.lblPercent.text);
    }

    [Fact]
    public void AChangedInstalledClientIsReplacedByTheWholeServedClient()
    {
        // the low card holds the chain while the installed client is changed
        Game.Boot("data-old", "GetSDCardFreeSize=1024");
        byte[] changed = Installed();
        // Flipping one bit makes the installed client's CRC differ from the listed one.
        changed[5] ^= 1;
        File.WriteAllBytes(Application.dataPath, changed);
        // The appended line raises the free space, so the next OK can go past the card check.
        File.AppendAllLines(Path.Combine(Application.persistentDataPath, "device.txt"), new[] { "GetSDCardFreeSize=1073741824" });
        LoginScene.Type("click Single/Ok");
        Assert.True(EngineHost.RunUntil(() => Shows("客户端被非法修改，请下载完整包"), 150), Game.Log.ToString());
        LoginScene.Type("click Single/Ok");
        Assert.Contains("<name>c_100_1.apk</name><crc>" + Crc(Install()) + "</crc>",
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Files/Unity/Android/crcfile.xml")));
    }

    [Fact]
    public void AClientWithAWrongCrcIsRefusedAndTheRetryResumesFromItsPartialFile()
    {
        // The listed CRC does not match the served client, so the download is refused and no apk
        // is left behind.
        byte[] unused, v101 = Client(new byte[0], 60000, out unused);
        Serve("pkg/101/_1.apk", v101);
        ServeUpdate(101, "c_101_1.apk 00000000");
        Game.Boot("data-old");
        Assert.True(EngineHost.RunUntil(() => Shows("客户端文件下载失败，请重新下载"), 150), Game.Log.ToString());
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.apk"));

        // The client's file name comes from its request; half of it is already on the device.
        string product = Regex.Match(Game.Log.ToString(), @"/pkg/101/(\w+)_1\.apk").Groups[1].Value;
        // Writes the first 25000 bytes as the partial file, which the retry must resume from.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, product + "_101_1.dat"), v101.Take(25000).ToArray());
        ServeUpdate(101, "c_101_1.apk " + Crc(v101));
        LoginScene.Type("click Single/Ok");
        Assert.Equal(v101, Install());
        // The resumed request asks for the remaining range starting at byte 25000.
        Assert.Contains("bytes=25000-", Game.Log.ToString());
    }

    [Fact]
    public void WifiAndCardChecksWarnFirstAndALowCardIsCheckedAgainBeforeTheLoginScreen()
    {
        Game.Boot("data", "IsWIFIOpen=false", "GetSDCardFreeSize=1024");
        // The Wi-Fi warning comes first, then the card warning, which shows again as long as the
        // space stays low.
        Assert.True(Shows("你没有打开WIFI环境，是否要继续游戏"));
        LoginScene.Type("click Single/Ok");
        EngineHost.RunFrames(2);
        Assert.True(Shows("sd卡存储空间不足,导致游戏不能正常运行！"));
        LoginScene.Type("click Single/Ok");
        EngineHost.RunFrames(2);
        Assert.True(Shows("sd卡存储空间不足,导致游戏不能正常运行！"));
        Assert.False(LoginScreen());

        File.AppendAllLines(Path.Combine(Application.persistentDataPath, "device.txt"), new[] { "GetSDCardFreeSize=1073741824" });
        LoginScene.Type("click Single/Ok");
        Assert.True(EngineHost.RunUntil(LoginScreen, 150), Game.Log.ToString());
    }

    [Fact]
    public void DeviceCallbacksRefreshTheSessionKeyCreditAPaymentPollGoldAndQuitOnTheBackKey()
    {
        Game.Login();
        GameObject world = GameObject.FindGameObjectWithTag("World");
        world.SendMessage("ExchangeSigSuccess");
        // The session key refresh is checked only through its log line.
        Game.WaitFor("Update skey: 0");

        int gold = ActorManager.Instance.Gold;
        world.SendMessage("OnPayGameServiceSuccess", "60");
        // A successful payment credits the reported 60 gold at once.
        Assert.Equal(gold + 60, ActorManager.Instance.Gold);
        // Requests are counted before the failure; 151 frames later exactly one more gold request
        // must have gone out.
        int asked = Regex.Matches(Game.Log.ToString(), "Request my gold info").Count;
        world.SendMessage("PayGameServiceFailure", "支付失败");
        Assert.True(Shows("支付失败"));
        EngineHost.RunFrames(151);
        Assert.Equal(asked + 1, Regex.Matches(Game.Log.ToString(), "Request my gold info").Count);

        world.SendMessage("OnQuitClick", "back");
        // The first back press only steps a frame without quitting; the second press quits.
        EngineHost.Step();
        Assert.False(EngineHost.HasQuit);
        world.SendMessage("OnQuitClick", "back");
        Assert.True(EngineHost.HasQuit);
    }
}
