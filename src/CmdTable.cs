using System;
using System.Collections.Generic;

/// <summary>
/// A console command; args[0] is the command name, the rest are the words typed after it.
/// </summary>
public delegate void Command(params string[] args);

/// <summary>
/// Console commands by name. A typed line is split on blanks and runs the command named by its
/// first word.
/// </summary>
public static class CmdTable
{
    public static Dictionary<string, Command> cmdTable = new Dictionary<string, Command>();

    /// <summary>
    /// A second registration under the same name replaces the first.
    /// </summary>
    public static void RegisterCommand(string name, Command cmd)
    {
        if (cmdTable.ContainsKey(name))
        {
            Debugger.LogWarning("Command {0} is registered again", name);
        }
        cmdTable[name] = cmd;
    }

    public static void UnRegisterCommand(string name)
    {
        cmdTable.Remove(name);
    }

    /// <summary>
    /// Runs one typed line and writes it into the console's text. Names match exactly first, then
    /// ignoring case. Returns false when the line is empty or names no command.
    /// </summary>
    public static bool Execute(string line)
    {
        if (line == null)
        {
            return false;
        }
        string[] args = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
        {
            return false;
        }

        if (ConsoleMgr.Instance != null)
        {
            ConsoleMgr.Instance.Log(line.Trim(), MessageTypes.Command);
        }

        Command cmd = null;
        if (!cmdTable.TryGetValue(args[0], out cmd))
        {
            foreach (var pair in cmdTable)
            {
                if (string.Compare(pair.Key, args[0], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    cmd = pair.Value;
                    break;
                }
            }
        }

        if (cmd == null)
        {
            Debugger.LogWarning("Unknown command: {0}", args[0]);
            return false;
        }

        try
        {
            cmd(args);
        }
        catch (Exception e)
        {
            Debugger.LogError("Command {0} failed: {1}", args[0], e.ToString());
        }
        return true;
    }

    public static void ShutDown()
    {
        cmdTable.Clear();
    }
}
