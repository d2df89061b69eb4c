/*
 * Binds functions of the native mgLib library through P/Invoke: log and timer setup, APK patching,
 * CRC32 checksums, a nanosecond clock, shutdown and string compression. Start registers the
 * managed log callback, which routes native messages into Debugger at the level the native side
 * passes. The private Test methods call patching, CRC and compression with fixed file names under
 * the app's data folders and log the results. GBK2Uincode and GetRealTime are helpers for text
 * encoding and millisecond timing.
 */
using System;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;

public static class MgLib {

	public delegate void MgLibLog(string str, int lv);
	/// <summary>
	/// Holding the delegate in a static field keeps it reachable, so the garbage collector cannot
	/// free it while native code keeps the function pointer.
	/// </summary>
	private static readonly MgLibLog logCallback = Log;
	[DllImport("mgLib")]
	private static extern int Init(MgLibLog log);

	public delegate void Timer();
	[DllImport("mgLib")]
	private static extern int InitTimer(Timer call);

	[DllImport("mgLib")]
	public static extern int ApkPatch(string oldfile, string newfile, string path);
	
	[DllImport("mgLib")]
	public static extern void TestLog(string msg);
	
	[DllImport("mgLib")]
	public static extern UInt64 CRC32_FileCheckSum(string fileName);

	[DllImport("mgLib")]
	public static extern UInt64 CRC32_ApkCheckSum(string fileName);
	
	[DllImport("mgLib")]
	public static extern long	GetNanoTime();

	[DllImport("mgLib")]
	public static extern int	StartClock(int msec);
	
	[DllImport("mgLib")]
	public static extern void	ShutDown();

	[DllImport("mgLib")]
	private static extern UInt32 CheckCrcInAPK(string apkFile, string readFile);
	

	public static void Start()
	{
		// Must be called before native code logs; the Init result is ignored.
		Init(logCallback);
		Debugger.Log("MgLib Start");
	}

	[DllImport("mgLib", EntryPoint = "CompressStr")]
	public static extern IntPtr Compress(string str, ref uint zipLen);

	private static void TestZipBuf(params string[] args)
	{
		string str = "hello world this is a post";
		uint zipLen = 123;
		IntPtr ptr = Compress(str, ref zipLen);
		byte[] bytes = new byte[zipLen];
		// Copies zipLen bytes from the native buffer into a managed array.
		Marshal.Copy(ptr, bytes, 0, (int)zipLen);
		for(int i = 0;i < zipLen;i++)
		{
			Debugger.Log("byte {0}", bytes[i]);
		}
	}

	private static void TestApk(params string[] args)
	{
		string oldApk = Application.persistentDataPath + "/iReader1.6.apk";
		string newApk = Application.persistentDataPath + "/iReader1.8.apk";
		string patch = Application.persistentDataPath + "/ireader";

		int result = ApkPatch(oldApk,newApk, patch);
		// A result of 0 is treated as success; any other value skips the checksum.
		if(result == 0)
		{
			// The 64-bit return is truncated to 32 bits; "X2" prints at least two hex digits.
			UInt32 crc2 = (UInt32)CRC32_FileCheckSum(newApk);
			Debugger.Log("new apk crc is" + crc2.ToString("X2"));
		}
	}

	private static void TestCrc(params string[] args)
	{
		UInt32 crc = (UInt32)CRC32_FileCheckSum(Application.persistentDataPath + "/iReader1.6.apk");
		Debug.Log("Crc is " + crc.ToString("X2"));
		// Application.dataPath is passed as the archive path, and the second argument names an
		// entry inside it.
		crc = CheckCrcInAPK(Application.dataPath, "assets/bin/Data/Managed/Assembly-CSharp.dll");
		Debug.Log("DLL Crc is " + crc.ToString("X2"));
	}

	private static void TestLog2(params string[] args)
	{
		TestLog(args[0]);
	}

	private static string GBK2Uincode(string str)
	{
		// Code page 936 is GBK. A .NET string is already UTF-16, so the round trip returns the
		// same text for characters GBK can encode; others become the encoder's fallback character.
		var gb2312 = System.Text.Encoding.GetEncoding (936); // 936
		var bytes = gb2312.GetBytes(str);
		var utf8 = System.Text.Encoding.Convert(gb2312, System.Text.Encoding.UTF8, bytes); //将GB2312 编码的字符串转换成　utf8编码
		return System.Text.Encoding.UTF8.GetString(utf8);
	}

	private static void Log(string str, int lv)
	{
		// The native level is cast straight to Unity's LogType, so native code must use the same
		// numbering.
		LogType type = (LogType)lv;
		Debugger.LogWithTime(str, type);
	}
	
	private static long GetRealTime()
	{
		// Seconds to milliseconds, e.g. 1.2345 s gives 1234.
		return (long)(Time.realtimeSinceStartup * 1000);
	}
}
