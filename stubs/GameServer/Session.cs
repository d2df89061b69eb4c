// Stand-in for the game server: one client connection, framed and coded as the game's MsgPackProtocol does it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MsgPack;

/// <summary>
/// Reads requests (2-byte length counting itself, then the MsgPack body with Codec's codes) and
/// writes the replies with the game's MsgPackProtocol. Requests are not read through
/// MsgPackProtocol.UnPack: its first pass reads a reply header, whose fifth code is errno, while in
/// a request that code is the request's first own field.
/// </summary>
public class Session
{
    readonly GameServer server;
    readonly Socket sock;
    readonly RingBuffer recvBuff = new RingBuffer(256 * 1024);
    readonly RingBuffer sendBuff = new RingBuffer(256 * 1024);
    readonly MsgPackProtocol sendProtocol;
    readonly ObjectPacker packer = new ObjectPacker();
    readonly object sendLock = new object();
    Thread thread;
    volatile bool closed;

    /// <summary>
    /// The QQ number given at login and the player id on this server.
    /// </summary>
    public uint qq;
    public uint uin;

    public Session(GameServer server, Socket sock)
    {
        this.server = server;
        this.sock = sock;
        sendProtocol = new MsgPackProtocol(sendBuff);
        packer.Decode = GameServer.DecodeRequestField;
    }

    public void Start()
    {
        thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Name = "GameServer client";
        thread.Start();
    }

    public void Close()
    {
        if (closed) return;
        closed = true;
        try
        {
            sock.Shutdown(SocketShutdown.Both);
        }
        catch (Exception)
        {
        }
        sock.Close();
    }

    void Run()
    {
        try
        {
            while (!closed)
            {
                int length = 0;
                int offset = 0;
                byte[] buffer = recvBuff.GetFreeMem(ref length, ref offset);
                int n = sock.Receive(buffer, offset, length, SocketFlags.None);
                if (n <= 0)
                {
                    break;
                }
                recvBuff.WriteMove(n);
                GameServer.PrepareCodec();
                ReadRequests();
            }
        }
        catch (Exception e)
        {
            if (!closed)
            {
                GameServer.Log("client error: {0}", e.Message);
            }
        }
        Close();
        server.Remove(this);
        GameServer.Log("client {0} gone", uin);
    }

    /// <summary>
    /// Handles every whole request in the buffer; a part stays for the next receive.
    /// </summary>
    void ReadRequests()
    {
        byte[] data = null;
        int idx = 0;
        while (recvBuff.GetSizeDatas(2, ref data, ref idx))
        {
            int length = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, idx));
            if (length < 2)
            {
                throw new InvalidOperationException("invalid length " + length);
            }
            if (!recvBuff.GetSizeDatas(length, ref data, ref idx))
            {
                return;
            }
            CmdRequest req = null;
            try
            {
                CmdRequest head = (CmdRequest)packer.Unpack(typeof(CmdRequest), data, idx + 2, length - 2);
                Type t = GameServer.RequestType(head.cmd);
                req = t == null ? head : (CmdRequest)packer.Unpack(t, data, idx + 2, length - 2);
            }
            catch (Exception e)
            {
                GameServer.Log("unreadable request: {0}", e.Message);
            }
            recvBuff.ReadMove(length);
            if (req != null)
            {
                try
                {
                    Handle(req);
                }
                catch (Exception e)
                {
                    GameServer.Log("request {0} failed: {1}", req.cmd, e);
                }
            }
        }
    }

    public void Send(CmdResponse resp)
    {
        lock (sendLock)
        {
            if (closed) return;
            sendProtocol.Pack(resp);
            byte[] data = null;
            int length = 0;
            int offset = 0;
            try
            {
                while (sendBuff.GetDatas(ref length, ref data, ref offset))
                {
                    int n = sock.Send(data, offset, length, SocketFlags.None);
                    sendBuff.ReadMove(n);
                }
            }
            catch (Exception)
            {
                sendBuff.ClearDatas();
                Close();
            }
        }
    }

    void Handle(CmdRequest req)
    {
        CmdResponse resp = GameServer.Reply(req);
        Accounts accounts = server.Accounts;
        switch ((Req)req.cmd)
        {
            case Req.LOGIN_REQ:
            {
                Login_Req r = (Login_Req)req;
                Login_Resp lr = (Login_Resp)resp;
                if (accounts.CheckPassword(r.qq, r.pwd))
                {
                    qq = r.qq;
                    lr.account = accounts.RolesOf(r.qq);
                }
                else
                {
                    lr.errno = 1;
                }
                break;
            }
            case Req.CHOSESVR_REQ:
            {
                ChooseServer_Req r = (ChooseServer_Req)req;
                if (r.qq != 0) qq = r.qq;
                break;
            }
            case Req.CREATEUSER_REQ:
            {
                CreateUser_Req r = (CreateUser_Req)req;
                Accounts.Role role = accounts.Create(r.qq != 0 ? r.qq : qq, r.name, r.career, r.sex);
                if (role == null)
                {
                    resp.errno = 1;
                }
                else
                {
                    uin = role.uin;
                    resp.uin = role.uin;
                }
                break;
            }
            case Req.ACTORLIST_REQ:
            {
                ActorList_Resp ar = (ActorList_Resp)resp;
                uin = req.uin;
                ar.resp = accounts.ActorList(req.uin);
                if (ar.resp == null) ar.errno = 1;
                break;
            }
            case Req.PACKAGEDATA_REQ:
            {
                PackageData_Resp pr = (PackageData_Resp)resp;
                pr.resp = accounts.Package(req.uin);
                if (pr.resp == null) pr.errno = 1;
                break;
            }
            case Req.HEATBEAT_REQ:
            {
                ((HeatBeat_Resp)resp).time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                break;
            }
            case Req.CHATMSG_REQ:
            {
                Send(resp);
                PushChat((ChatMsg_Req)req);
                return;
            }
        }
        Send(resp);
    }

    /// <summary>
    /// Sends the chat line to every client as a push, named after the sender's player.
    /// </summary>
    void PushChat(ChatMsg_Req req)
    {
        int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string name = server.Accounts.NameOf(req.uin) ?? req.name;
        foreach (Session s in server.Sessions())
        {
            PushMsg_Resp push = (PushMsg_Resp)GameServer.NewResponse(typeof(PushMsg_Resp), (int)Resp.PUSHMSG_RESP);
            push.uin = s.uin;
            push.svr = req.svr;
            push.type = req.talktype;
            push.name = name;
            push.content = req.content;
            push.fuin = (int)req.uin;
            push.start = now;
            push.end = now + 3600;
            s.Send(push);
        }
    }
}
