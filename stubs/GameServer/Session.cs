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
public partial class Session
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
        Interlocked.Increment(ref server.Handled);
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
                    KickOthers();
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
                else StartEvents();
                break;
            }
            case Req.HEATBEAT_REQ:
            {
                ((HeatBeat_Resp)resp).time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                break;
            }
            case Req.FETCH_MAP_PLAYERS_REQ: MapPlayers((Players_Req)req, (Players_Resp)resp); break;
            case Req.ADDEXP_REQ: case Req.GOLD_REQ: case Req.HEROLIST_REQ: case Req.HEROREFREH_REQ: case Req.HEROHIRE_REQ: case Req.HEROFIRE_REQ: case Req.POTENTIALSPRO_REQ: case Req.QUALIFICATIONPRO_REQ: HandleHeroes(req, resp); break;
            case Req.EXERCISE_REQ: case Req.CANCELEXER_REQ: case Req.ACTORPRA_REQ: case Req.SKILLLIST_REQ: case Req.PRACTICE_REQ: case Req.CLOSE_PRACTICE_REQ: case Req.QUCKLY_FINISH_REQ: HandleHeroes(req, resp); break;
            case Req.GET_FRIEND_REQ: case Req.GET_BLACK_REQ: case Req.ADD_FRIEND_REQ: case Req.DELETE_FRIEND_REQ:
            case Req.ADD_FRIEND_BLACK_REQ: case Req.DELETE_BLACK_REQ: case Req.GET_OWNER_INFO_REQ:
            case Req.MAILLIST_REQ: case Req.MAILDETAIL_REQ: case Req.MAILDELETE_REQ: case Req.MAILCOLLECT_REQ:
            case Req.TASKLIST_REQ: case Req.ACCEPTTASK_REQ: case Req.SUBMITTASK_REQ: case Req.NATIONTASK_REQ:
            case Req.REFNATIONTASK_REQ: case Req.FETCH_SIGNIN_DATA_REQ: case Req.UPDATE_SIGNIN_DATA_REQ: case Req.COLLECT_SIGNIN_CHEST_REQ:
            case Req.ARREST_FRIEND_REQ: case Req.SAVE_FRIEND_REQ: case Req.WORK_FRIEND_REQ: case Req.COLLECT_SLAVE_REWARD_REQ:
            case Req.FETCH_OFFICAL_REQ: case Req.DONATE_COIN_OFFICAL_REQ: case Req.DONATE_EQUIP_OFFICAL_REQ:
            case Req.FETCH_ACTIVITY_REQ: case Req.UPDATE_ACTIVITY_REQ: case Req.COLLECT_ACTIVITYCHEST_REQ:
            case Req.GET_CURRDAY_REWARD_REQ: case Req.GET_CONDAY_REWARD_REQ:
            case Req.GET_ONLINE_REQ: case Req.TREASUREINFO_REQ: case Req.BEGTREASURE_REQ: case Req.DIGTREASURE_REQ:
                HandleSocial(req, resp);
                break;
            case Req.AUTOONLINE_REQ: IdleStart((AutoOnLine_Resp)resp); break;
            case Req.STOPAUTO_REQ: idleEnd = 0; break;
            case Req.QUICKEN_ONE_HOUR_REQ: IdleQuicken((AccAnHour_Resp)resp); break;
            case Req.USE_AUTO_GOODS_REQ: IdleBoost((AccelerateAuto_Req)req, (AccelerateAuto_Resp)resp); break;
            case Req.COLLECT_RUNOFF_REQ: RunOffCollect(resp); break;
            case Req.AUTODUNGEON_REQ: AutoDungeonStart((AutoDungeon_Req)req, (AutoDungeon_Resp)resp); break;
            case Req.PAUSE_AUTO_DUNGEON_REQ: AutoDungeonPause((PauseAutoDgn_Resp)resp); break;
            case Req.COLLECT_AUTO_DUNGEON_REQ: AutoDungeonCollect((AutoDgnReward_Req)req, resp); break;
            case Req.SUCCINCT_REQ: case Req.DECOM_REQ: case Req.STRONG_REQ: case Req.OPENHOLE_REQ: case Req.ADDSTONE_REQ: case Req.REMOVESTONE_REQ: case Req.FRESHCHIP_REQ: case Req.REFINING_REQ: case Req.MERGE_REQ: case Req.ITEMUSE_REQ: HandleItems(req, resp); break;
            case Req.SHOPMSG_REQ: case Req.SHOP_HERO_REQ: case Req.TRADELIST_REQ: case Req.PLAYERSTALL_REQ: case Req.WEAPONDETAIL_REQ: case Req.SELL_REQ: case Req.BUY_REQ: case Req.SELLITEM_REQ:
            case Req.FETCH_VIP_DATA_REQ: case Req.RECHARGE_VIP_REQ: case Req.COLLECT_VIP_CHEST_REQ: case Req.FIRST_RECHARGE_REQ: case Req.CHARGECOLLECT_REQ: case Req.CHARGEEQUIEMENT_REQ: HandleShop(req, resp); break;
            case Req.FETCH_TRAP_PLOT_REQ: FindEnemy((FindEnemy_Req)req, (FindEnemy_Resp)resp); break;
            case Req.FETCH_TODAY_HUNT_REQ: EscortCur((EscortCur_Resp)resp); break;
            case Req.FETCHARENA_REQ: ArenaState((ArenaFetch_Resp)resp); break;
            case Req.USEARENABUF_REQ: ArenaBuff((ArenaUseBuf_Req)req, (ArenaUseBuf_Resp)resp); break;
            case Req.PKARENA_REQ: ArenaChallenge((ArenaPK_Req)req, (ArenaPK_Resp)resp); break;
            case Req.TRY_GUARD_REQ: EscortStart((EscortStart_Req)req, resp); break;
            case Req.UPDATE_TRAP_PLOT_REQ: EscortFight((EscortFight_Req)req, (EscortFight_Resp)resp); break;
            case Req.TOWER_REQ: TowerList((Tower_Resp)resp); break;
            case Req.TOWERDL_REQ: TowerDetail((TowerDl_Req)req, (TowerDl_Resp)resp); break;
            case Req.TOWERDF_REQ: TowerAttack((TowerDf_Req)req, (TowerDf_Resp)resp); break;
            case Req.TOWERPK_REQ: TowerChallenge((TowerPK_Req)req, (TowerPK_Resp)resp); break;
            case Req.ENTERBATTLE_REQ: case Req.NATIONCONFIRM_REQ: case Req.LEVBATTLE_REQ: NationWar(req); break;
            case Req.FAMEWORD_REQ: FameWorld((FameWord_Req)req, (FameWord_Resp)resp); break;
            case Req.FAMEPK_REQ: FameDuel((FamePk_Req)req, (FamePk_Resp)resp); break;
            case Req.FAMESPEED_REQ: Pay(1, 10, resp); break;
            case Req.FAMECOL_REQ: FameCollect((FameCol_Resp)resp); break;
            case Req.CLIENT_SERVICE_PAY_REQ: if (((ClientSvrPay_Req)req).service == 0) Pay(2, 5000, resp); else resp.errno = 1; break;
            case Req.FAMEPAGE_REQ: FameChallengers((FamePage_Req)req, (FamePage_Resp)resp); break;
            case Req.AUTO_DEFEAT_TOWER_REQ: Tower().autodefeat = 1; break;
            case Req.TOWER_DOUBLE_POLL_REQ: TowerDoubleCard((TowerDoublePoll_Req)req, (TowerDoublePoll_Resp)resp); break;
            case Req.TOWER_HEALTH_POLL_REQ: TowerHealthCard((TowerHealthPoll_Req)req, (TowerHealthPoll_Resp)resp); break;
            case Req.TRY_HUNTING_REQ:
            {
                bool won = Rob((RobberyFight_Req)req, (RobberyFight_Resp)resp);
                Send(resp);
                if (won) PushDrop(2, coin, null);
                return;
            }
            case Req.PKBOSS_REQ:
            {
                CmdResponse health = BossFight((PKBoss_Resp)resp);
                Send(resp);
                if (health != null) Send(health);
                return;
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
    /// The same QQ number signed in on another connection is pushed offline (110010).
    /// </summary>
    void KickOthers()
    {
        foreach (Session s in server.Sessions())
        {
            if (s != this && s.qq == qq)
            {
                CmdResponse push = GameServer.NewResponse(GameServer.ResponseType((int)Resp.PUSHOFFLINE_RESP), (int)Resp.PUSHOFFLINE_RESP);
                push.uin = s.uin;
                s.Send(push);
            }
        }
    }

    /// <summary>
    /// Sends the chat line to every client as a push, named after the sender's player; a private
    /// line (talk type 1) goes as a private push (type 4) to its target only.
    /// </summary>
    void PushChat(ChatMsg_Req req)
    {
        int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string name = server.Accounts.NameOf(req.uin) ?? req.name;
        bool priv = req.talktype == 1;
        foreach (Session s in server.Sessions())
        {
            if (priv && s.uin != (uint)req.talkuin) continue;
            PushMsg_Resp push = (PushMsg_Resp)GameServer.NewResponse(typeof(PushMsg_Resp), (int)Resp.PUSHMSG_RESP);
            push.uin = s.uin;
            push.svr = req.svr;
            push.type = priv ? ChatType.MSG_PRIVATE : req.talktype;
            push.name = name;
            push.content = req.content;
            push.fuin = (int)req.uin;
            push.start = now;
            push.end = now + 3600;
            s.Send(push);
        }
    }
}
