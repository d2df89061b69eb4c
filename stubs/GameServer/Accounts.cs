// Stand-in for the game server: the players it knows, from one account's data file plus the players created while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// The data file: one account (QQ number, password, server id) with its actor list and package.
/// </summary>
[XmlRoot("Account")]
public class AccountData
{
    public uint qq;
    public string pwd;
    public int server = 1;
    public AcotorMgrResp actors;
    public Package_Resp package;
}

/// <summary>
/// Every player is one QQ number on this one server, with the player id equal to the QQ number.
/// A created player gets the file's actor list and package with the chosen name and career on
/// the first actor (the main one).
/// </summary>
public class Accounts
{
    public class Role
    {
        public uint qq;
        public uint uin;
        public string name;
        public int career;
        public int sex;
    }

    readonly string dataFile;
    readonly AccountData data;
    readonly Dictionary<uint, Role> roles = new Dictionary<uint, Role>();

    public Accounts(string dataFile)
    {
        this.dataFile = dataFile;
        data = Read();
        ActorDataResp main = data.actors.actors[0];
        roles[data.qq] = new Role { qq = data.qq, uin = data.qq, name = main.name, career = main.career };
    }

    AccountData Read()
    {
        XmlSerializer s = new XmlSerializer(typeof(AccountData));
        using (FileStream fs = File.OpenRead(dataFile))
        {
            return (AccountData)s.Deserialize(fs);
        }
    }

    /// <summary>
    /// The file's account needs its password (sent as the upper-case MD5 hex of it); any other
    /// QQ number is a new account and passes.
    /// </summary>
    public bool CheckPassword(uint qq, byte[] pwd)
    {
        if (qq != data.qq)
        {
            return true;
        }
        string sent = pwd == null ? string.Empty : Encoding.UTF8.GetString(pwd);
        return string.Equals(sent, Md5(data.pwd), StringComparison.OrdinalIgnoreCase);
    }

    static string Md5(string str)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(str ?? string.Empty));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }

    public Svr2Uin[] RolesOf(uint qq)
    {
        lock (roles)
        {
            Role r;
            if (roles.TryGetValue(qq, out r))
            {
                Svr2Uin s = new Svr2Uin();
                s.id = data.server;
                s.uin = r.uin;
                return new Svr2Uin[] { s };
            }
            return new Svr2Uin[0];
        }
    }

    /// <summary>
    /// Null when the QQ number already has a player or the name is taken.
    /// </summary>
    public Role Create(uint qq, string name, int career, int sex)
    {
        lock (roles)
        {
            if (qq == 0 || roles.ContainsKey(qq))
            {
                return null;
            }
            foreach (Role r in roles.Values)
            {
                if (r.name == name) return null;
            }
            Role role = new Role { qq = qq, uin = qq, name = name, career = career, sex = sex };
            roles[qq] = role;
            GameServer.Log("created player {0} '{1}' career {2} sex {3}", qq, name, career, sex);
            return role;
        }
    }

    public string NameOf(uint uin)
    {
        lock (roles)
        {
            Role r;
            return roles.TryGetValue(uin, out r) ? r.name : null;
        }
    }

    /// <summary>
    /// The player id of the player named name, or 0 when there is none.
    /// </summary>
    public uint UinOf(string name)
    {
        lock (roles)
        {
            foreach (Role r in roles.Values)
            {
                if (r.name == name) return r.uin;
            }
            return 0;
        }
    }

    public AcotorMgrResp ActorList(uint uin)
    {
        Role role;
        lock (roles)
        {
            if (!roles.TryGetValue(uin, out role)) return null;
        }
        AcotorMgrResp list = Read().actors;
        list.actors[0].name = role.name;
        list.actors[0].career = role.career;
        return list;
    }

    public Package_Resp Package(uint uin)
    {
        lock (roles)
        {
            if (!roles.ContainsKey(uin)) return null;
        }
        return Read().package;
    }
}
