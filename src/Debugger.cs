/*
 * Each log call is formatted, then Write sends it to the engine log call matching its level,
 * appends it to the file and mirrors it to ConsoleMgr when an instance exists. The file writer
 * opens lazily on the first write under fileLock and stays open until ShutDown closes it; a later
 * write reopens it in append mode. One failed open sets fileFailed, which stops file output from
 * then on while engine and console output continue.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Game log. Every line goes to the engine's log, to Debug.Log in the persistent data folder (the
/// file the settings screen clears) and to the debug console's text.
/// </summary>
public static class Debugger
{
    /// <summary>
    /// Stack written under the next warning or error, for messages logged on behalf of another
    /// thread; callers set it and clear it around one call.
    /// </summary>
    public static string threadStack = string.Empty;

    /// <summary>
    /// Guards opening, writing and closing the writer, so lines from different threads do not
    /// interleave and two threads cannot both open the file.
    /// </summary>
    private static readonly object fileLock = new object();
    private static StreamWriter writer;
    /// <summary>
    /// Nothing here clears it, so one failed open turns file logging off for the rest of the run,
    /// ShutDown included.
    /// </summary>
    private static bool fileFailed;

    public static void Log(string str)
    {
        Write(str, LogType.Log);
    }

    public static void Log(string format, params object[] args)
    {
        Write(Format(format, args), LogType.Log);
    }

    public static void LogWarning(string str)
    {
        Write(str, LogType.Warning);
    }

    public static void LogWarning(string format, params object[] args)
    {
        Write(Format(format, args), LogType.Warning);
    }

    public static void LogError(string str)
    {
        Write(str, LogType.Error);
    }

    public static void LogError(string format, params object[] args)
    {
        Write(Format(format, args), LogType.Error);
    }

    /// <summary>
    /// Logs str stamped with the wall-clock time at the level of type.
    /// </summary>
    public static void LogWithTime(string str, LogType type)
    {
        Write(string.Format("[{0}]: {1}", DateTime.Now.ToString("HH:mm:ss.fff"), str), type);
    }

    public static void ShutDown()
    {
        lock (fileLock)
        {
            if (writer != null)
            {
                writer.Close();
                writer = null;
            }
        }
    }

    private static string Format(string format, object[] args)
    {
        // With no args the format is returned as is, so a message holding literal braces such as
        // "{x}" does not throw FormatException.
        if (args == null || args.Length == 0)
        {
            return format;
        }
        return string.Format(format, args);
    }

    private static void Write(string msg, LogType type)
    {
        // Exception and Assert count as errors: they go to Debug.LogError and the console's error
        // output, and they carry threadStack.
        bool error = type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
        if (error)
        {
            UnityEngine.Debug.LogError(msg);
        }
        else if (type == LogType.Warning)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
        else
        {
            UnityEngine.Debug.Log(msg);
        }

        // Plain logs never write threadStack, even when it is set.
        string stack = (error || type == LogType.Warning) ? threadStack : null;
        WriteFile(type, msg, stack);

        ConsoleMgr console = ConsoleMgr.Instance;
        if (console != null)
        {
            if (error)
            {
                console.LogError(msg);
            }
            else if (type == LogType.Warning)
            {
                console.LogWarning(msg);
            }
            else
            {
                console.Log(msg);
            }
        }
    }

    private static void WriteFile(LogType type, string msg, string stack)
    {
        lock (fileLock)
        {
            if (writer == null)
            {
                if (fileFailed)
                {
                    return;
                }
                try
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    string path = Application.persistentDataPath + "/Debug.Log";
                    // Append mode keeps the lines of earlier runs; AutoFlush writes each line out
                    // at once instead of waiting for ShutDown.
                    writer = new StreamWriter(path, true, System.Text.Encoding.UTF8);
                    writer.AutoFlush = true;
                }
                catch (Exception)
                {
                    fileFailed = true;
                    return;
                }
            }
            // A warning comes out as the date and time, then "[Warning]", then the message, for
            // example "[Warning] Cvar x does not exist".
            writer.WriteLine("{0} [{1}] {2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, msg);
            if (!string.IsNullOrEmpty(stack))
            {
                writer.WriteLine(stack);
            }
        }
    }
}
