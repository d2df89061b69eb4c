// Stand-in for the game server: a client's item uses and sales, equipment upgrades, sockets, gem merges, shop, market, VIP and recharge rewards, kept between requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Equipment starts as the account's package has it; strengthening, rerolls, holes, refining and
/// gem merges change this copy, and items the server makes get new uids. Money changes and new
/// items reach the client as drop pushes sent before the reply. The market starts with the
/// listings of Replies/TradeList_Resp.xml; shop prices and VIP levels come from the game's
/// tables (Resources/Config beside the program).
/// </summary>
public partial class Session
{
    Dictionary<int, EquiptItem_Resp> equips;
    Dictionary<int, ItemBase_Resp> goods;
    readonly Dictionary<int, int> refined = new Dictionary<int, int>();
    const int TopStrongLevel = 20;
    readonly Random roll = new Random();
    int lastItemUid = 1000;

    void LoadBag()
    {
        if (equips != null) return;
        Package_Resp p = server.Accounts.Package(uin) ?? new Package_Resp();
        equips = (p.equiptItemResp ?? new EquiptItem_Resp[0]).ToDictionary(e => e.uId);
        goods = new Dictionary<int, ItemBase_Resp>();
        foreach (ItemBase_Resp i in (p.functionItemResp ?? new FunctionItem_Resp[0]).Cast<ItemBase_Resp>()
            .Concat(p.consumeItemResp ?? new ConsumeItem_Resp[0]))
        {
            goods[i.uId] = i;
        }
    }

    EquiptItem_Resp Equip(int uid, CmdResponse resp)
    {
        LoadBag();
        EquiptItem_Resp e;
        if (!equips.TryGetValue(uid, out e)) resp.errno = 1;
        return e;
    }

    void HandleItems(CmdRequest req, CmdResponse resp)
    {
        switch ((Req)req.cmd)
        {
            case Req.STRONG_REQ:
            {
                Strong_Resp r = (Strong_Resp)resp;
                EquiptItem_Resp e = Equip(r.uid, r);
                if (e == null || e.strongLevel >= TopStrongLevel)
                {
                    r.errno = 1;
                    break;
                }
                string logicId = Table("Goods").First(c => int.Parse(c[0]) == e.goodId)[6];
                if (!Pay(2, int.Parse(Table("EquipmentItem").First(c => c[0] == logicId)[3]) * 10 * (e.strongLevel + 1), r)) break;
                r.strongLevel = ++e.strongLevel;
                r.success = true;
                break;
            }
            case Req.SUCCINCT_REQ:
            {
                Succinct_Req q = (Succinct_Req)req;
                EquiptItem_Resp e = Equip(q.uid, resp);
                if (e == null) break;
                foreach (AdProperty a in e.extras ?? new AdProperty[0])
                {
                    if (q.protect == null || !q.protect.Contains(a.type)) a.value = roll.Next(1, 21);
                }
                ((Succinct_Resp)resp).extras = e.extras ?? new AdProperty[0];
                break;
            }
            case Req.OPENHOLE_REQ:
            {
                OpenHole_Resp r = (OpenHole_Resp)resp;
                EquiptItem_Resp e = Equip(r.uid, r);
                if (e == null) break;
                r.hole = ++e.hole;
                r.success = true;
                break;
            }
            case Req.ADDSTONE_REQ:
            {
                AddStone_Req q = (AddStone_Req)req;
                EquiptItem_Resp e = Equip(q.uid, resp);
                int[] put = q.stones ?? new int[0];
                ItemBase_Resp g;
                if (e == null || put.Length > e.hole || put.Any(u => u > 0 && (!goods.TryGetValue(u, out g) || g.num < 1)))
                {
                    resp.errno = 1;
                    break;
                }
                int[] stones = new int[e.hole];
                Array.Copy(e.stones ?? new int[0], stones, Math.Min(stones.Length, (e.stones ?? new int[0]).Length));
                for (int i = 0; i < put.Length; i++)
                {
                    if (put[i] <= 0) continue;
                    g = goods[put[i]];
                    stones[i] = g.goodId;
                    if (--g.num == 0) goods.Remove(put[i]);
                }
                e.stones = stones;
                break;
            }
            case Req.REMOVESTONE_REQ:
            {
                RemoveStone_Req q = (RemoveStone_Req)req;
                RemoveStone_Resp r = (RemoveStone_Resp)resp;
                EquiptItem_Resp e = Equip(r.uid, r);
                if (e == null || e.stones == null || q.pos >= e.stones.Length || e.stones[q.pos] <= 0)
                {
                    r.errno = 1;
                    break;
                }
                ItemBase_Resp gem = NewItem(e.stones[q.pos], 1);
                gem.isBind = true;
                e.stones[q.pos] = 0;
                r.stoneuid = gem.uId;
                r.stonenum = 1;
                r.success = true;
                break;
            }
            case Req.DECOM_REQ:
            {
                Decom_Req q = (Decom_Req)req;
                LoadBag();
                int n = q.uidlist == null ? 0 : q.uidlist.Count(u => equips.Remove(u));
                ((Decom_Resp)resp).stonenum = n;
                if (n > 0) PushDrop(0, 0, NewItem(int.Parse(Table("Goods").First(c => c[4] == "1" && c[5] == "1")[0]), n));
                break;
            }
            case Req.FRESHCHIP_REQ:
                ((FreshChip_Resp)resp).chips = Enumerable.Range(0, 3).Select(i => roll.Next(2) == 0 ? 6001 : 6002).ToArray();
                break;
            case Req.REFINING_REQ:
            {
                Refining_Resp r = (Refining_Resp)resp;
                EquiptItem_Resp e = Equip(r.uid, r);
                if (e == null) break;
                int lv;
                refined.TryGetValue(r.uid, out lv);
                refined[r.uid] = r.lv = lv + 1;
                string logicId = Table("Goods").First(c => int.Parse(c[0]) == e.goodId)[6];
                r.attr = int.Parse(Table("EquipmentItem").First(c => c[0] == logicId)[4].Split(',')[0]);
                r.chips = e.chips = Enumerable.Range(0, 3).Select(i => roll.Next(2) == 0 ? 6001 : 6002).ToArray();
                break;
            }
            case Req.MERGE_REQ:
            {
                Merge_Req q = (Merge_Req)req;
                Merge_Resp r = (Merge_Resp)resp;
                LoadBag();
                MergeData[] gems = q.gems ?? new MergeData[0];
                ItemBase_Resp g;
                int total = gems.Sum(m => m.num);
                if (total == 0 || total % 3 != 0 || gems.Any(m => !goods.TryGetValue(m.uid, out g) || g.num < m.num))
                {
                    r.errno = 1;
                    break;
                }
                foreach (MergeData m in gems)
                {
                    g = goods[m.uid];
                    g.num -= m.num;
                    if (g.isBind) r.bindNum = g.num;
                    else r.unBindNum = g.num;
                }
                r.successNum = r.totalNum = total / 3;
                ItemBase_Resp gem = NewItem(q.goodid, r.successNum);
                gem.isBind = true;
                PushDrop(0, 0, gem);
                break;
            }
            case Req.ITEMUSE_REQ:
            {
                ItemUse_Req q = (ItemUse_Req)req;
                int next = 0;
                if (q.op == 5 || q.op == 6)
                {
                    string[] from = Table("Fragment").First(f => f[0] == Table("Goods").First(c => int.Parse(c[0]) == q.goodid)[6]);
                    string[] to = Table("Fragment").FirstOrDefault(f => int.Parse(f[1]) == int.Parse(from[1]) + (q.op == 5 ? 1 : -1) && f[2] == from[2]);
                    next = to == null ? 0 : int.Parse(Table("Goods").First(c => c[4] == "1" && c[5] == "4" && c[6] == to[0])[0]);
                    if (next == 0)
                    {
                        resp.errno = 1;
                        break;
                    }
                }
                LoadBag();
                ItemBase_Resp g;
                if (goods.TryGetValue(q.uid, out g) && (g.num -= q.num) <= 0) goods.Remove(q.uid);
                ((ItemUse_Resp)resp).left = g == null ? 0 : Math.Max(g.num, 0);
                if (next == 0) break;
                ItemBase_Resp made = NewItem(next, q.op == 5 ? q.num / 5 : q.num * 5);
                made.isBind = g == null || g.isBind;
                PushDrop(0, 0, made);
                break;
            }
        }
    }

    class Listing
    {
        public int type;
        public TradeItemInfo info;
    }

    const int CoinGoodId = 4080;
    const int CoinListing = 12;
    const int TradeTax = 500;
    List<Listing> market;
    int lastListing = 100;
    int coin, honor, ticket;
    int vipLevel, vipPoint, firstCharge, chargeReward;
    bool vipChest;

    /// <summary>
    /// What the VIP chest holds (goods id, count); the game's tables name no contents for it.
    /// </summary>
    static readonly int[][] VipChest = { new[] { 4001, 5 }, new[] { 3004, 1 } };

    static int PriceOf(int goodId)
    {
        return int.Parse(Table("Goods").First(c => int.Parse(c[0]) == goodId)[8]);
    }

    static string[][] Table(string name)
    {
        string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Config", name + ".txt"));
        return lines.Skip(3).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToArray();
    }

    /// <summary>
    /// The market tab of a goods id: gear by slot, skill and formation books, strengthen stones, gems, the rest.
    /// </summary>
    static int TradeTypeOf(int goodId)
    {
        string[] g = Table("Goods").FirstOrDefault(c => int.Parse(c[0]) == goodId);
        if (g == null) return -1;
        int baseType = int.Parse(g[4]), cType = int.Parse(g[5]);
        if (baseType == 3) return new[] { 3, 8, 7, 1, 2, 4, 5, 6 }[cType];
        if (baseType == 2) return cType == 1 ? 10 : cType == 2 ? 13 : 14;
        return cType == 1 ? 11 : cType == 7 ? 9 : 14;
    }

    void LoadMoney()
    {
        if (market != null) return;
        Heroes();
        AcotorMgrResp a = server.Accounts.ActorList(uin);
        coin = a.coin;
        honor = a.honor;
        ticket = a.ticket;
        firstCharge = a.firstCharge;
        chargeReward = a.chargereward;
        TradeList_Resp seed = (TradeList_Resp)GameServer.Reply(new TradeList_Req());
        market = seed.list.Select(i => new Listing { type = TradeTypeOf(i.goodid), info = i }).ToList();
        market.ForEach(l => { if (l.info.goodid == CoinGoodId) l.type = CoinListing; });
    }

    /// <summary>
    /// Sends the new total of one currency (1 gold, 2 silver) and the items given, as the game's drop push.
    /// </summary>
    void PushDrop(int coinType, int total, params ItemBase_Resp[] items)
    {
        items = items ?? new ItemBase_Resp[0];
        Drop_Resp drop = (Drop_Resp)GameServer.NewResponse(typeof(Drop_Resp), (int)Resp.DROP_RESP);
        drop.coin_type = coinType == 0 ? new int[0] : new[] { coinType };
        drop.coin_num = coinType == 0 ? new int[0] : new[] { total };
        drop.equipRsp = items.OfType<EquiptItem_Resp>().ToArray();
        drop.itemRsp = items.Where(i => !(i is EquiptItem_Resp))
            .Select(i => new ItemDrop { uId = i.uId, goodId = i.goodId, num = i.num, isBind = i.isBind }).ToArray();
        drop.pracs = new DropActorPrac[0];
        Send(drop);
    }

    ItemBase_Resp NewItem(int goodId, int num)
    {
        bool gear = TradeTypeOf(goodId) is >= 1 and <= 8;
        ItemBase_Resp i = gear ? new EquiptItem_Resp { extras = new AdProperty[0], stones = new int[0], chips = new int[0] } : new ItemBase_Resp();
        i.uId = ++lastItemUid;
        i.goodId = goodId;
        i.num = num;
        if (gear) equips[i.uId] = (EquiptItem_Resp)i;
        else goods[i.uId] = i;
        return i;
    }

    void HandleShop(CmdRequest req, CmdResponse resp)
    {
        LoadMoney();
        LoadBag();
        switch ((Req)req.cmd)
        {
            case Req.SHOPMSG_REQ:
            case Req.SHOP_HERO_REQ:
            {
                ShopMsg_Req q = req as ShopMsg_Req;
                int id = q != null ? q.id : ((ShopHero_Req)req).id;
                int num = q != null ? Math.Max(q.num, 1) : 1;
                string[] m = Table("Mall").FirstOrDefault(c => int.Parse(c[0]) == id);
                if (m == null)
                {
                    resp.errno = 1;
                    break;
                }
                int goodId = int.Parse(m[1]), coinType = int.Parse(m[2]), cost = int.Parse(m[3]) * num;
                int have = coinType == 1 ? gold : coinType == 2 ? coin : coinType == 3 ? honor : ticket;
                if (have < cost)
                {
                    resp.errno = coinType == 1 ? 3 : 4;
                    break;
                }
                have -= cost;
                if (coinType == 1) gold = have; else if (coinType == 2) coin = have; else if (coinType == 3) honor = have; else ticket = have;
                if (q == null)
                {
                    HeroTable h = HeroTableRows().Find(t => t.id == goodId - 10000);
                    int next = heroes.Max(a => a.id) + 1;
                    ActorDataResp actor = new ActorDataResp { id = next, resId = h.rsid, name = h.name, level = 1, career = h.career,
                        intel = h.intelligence, prac = h.practice, limitSkill = 10, skills = new int[0], books = new int[0], equipnum = 6 };
                    heroes.Add(actor);
                    ((ShopHero_Resp)resp).actor = actor;
                    PushDrop(coinType, have, null);
                }
                else
                {
                    bool gear = TradeTypeOf(goodId) is >= 1 and <= 8;
                    PushDrop(coinType, have, gear ? Enumerable.Range(0, num).Select(i => NewItem(goodId, 1)).ToArray() : new[] { NewItem(goodId, num) });
                }
                break;
            }
            case Req.TRADELIST_REQ:
            {
                TradeList_Req q = (TradeList_Req)req;
                TradeList_Resp r = (TradeList_Resp)resp;
                List<Listing> tab = market.Where(l => l.type == q.type && l.info.uin != uin).ToList();
                r.total = tab.Count;
                r.list = tab.Skip(q.id * 5).Take(5).Select(l => l.info).ToArray();
                break;
            }
            case Req.PLAYERSTALL_REQ:
            {
                PlayerStall_Resp r = (PlayerStall_Resp)resp;
                r.list = market.Where(l => l.info.uin == uin).Select(l => l.info).ToArray();
                r.total = r.list.Length;
                break;
            }
            case Req.WEAPONDETAIL_REQ:
            {
                Listing l = market.Find(t => t.info.id == ((WeaponDetail_Req)req).id);
                if (l == null)
                {
                    resp.errno = 1;
                    break;
                }
                ((WeaponDetail_Resp)resp).equip = new TradeEquipmentItem { uId = l.info.uid, goodId = l.info.goodid,
                    extras = new AdProperty[0], stones = new int[0] };
                break;
            }
            case Req.SELL_REQ:
            {
                Sell_Req q = (Sell_Req)req;
                TradeItemInfo info = new TradeItemInfo { id = ++lastListing, uid = q.uid, num = q.num, price = q.price, uin = (int)uin,
                    sName = server.Accounts.NameOf(uin) };
                ItemBase_Resp g = null;
                EquiptItem_Resp e = null;
                if (q.type == CoinListing) info.goodid = CoinGoodId;
                else if (goods.TryGetValue(q.uid, out g) && g.num >= q.num && !g.isBind) info.goodid = g.goodId;
                else if (equips.TryGetValue(q.uid, out e) && !e.isBind) info.goodid = e.goodId;
                int cost = TradeTax + (q.type == CoinListing ? q.num : 0);
                if (info.goodid == 0 || q.num <= 0 || coin < cost)
                {
                    resp.errno = info.goodid == 0 ? 5 : 4;
                    break;
                }
                if (g != null && (g.num -= q.num) == 0) goods.Remove(q.uid);
                if (e != null) equips.Remove(q.uid);
                coin -= cost;
                market.Add(new Listing { type = q.type, info = info });
                PushDrop(2, coin, null);
                break;
            }
            case Req.SELLITEM_REQ:
            {
                SellItem_Req q = (SellItem_Req)req;
                SellItem[] gear = q.equiplist ?? new SellItem[0], rest = q.itemlist ?? new SellItem[0];
                ItemBase_Resp g;
                if (gear.Any(s => !equips.ContainsKey(s.uid)) || rest.Any(s => s.num <= 0 || !goods.TryGetValue(s.uid, out g) || g.num < s.num))
                {
                    resp.errno = 1;
                    break;
                }
                foreach (SellItem s in gear)
                {
                    coin += PriceOf(equips[s.uid].goodId);
                    equips.Remove(s.uid);
                }
                foreach (SellItem s in rest)
                {
                    g = goods[s.uid];
                    coin += PriceOf(g.goodId) * s.num;
                    if ((g.num -= s.num) == 0) goods.Remove(s.uid);
                }
                ((SellItem_Resp)resp).coin = coin;
                PushDrop(2, coin, null);
                break;
            }
            case Req.BUY_REQ:
            {
                Listing l = market.Find(t => t.info.id == ((Buy_Req)req).id);
                if (l == null || l.info.uin == uin || gold < l.info.price)
                {
                    resp.errno = l == null || l.info.uin == uin ? 1 : 3;
                    break;
                }
                market.Remove(l);
                gold -= l.info.price;
                PushDrop(1, gold, null);
                if (l.info.goodid == CoinGoodId)
                {
                    coin += l.info.num;
                    PushDrop(2, coin, null);
                }
                else
                {
                    PushDrop(0, 0, NewItem(l.info.goodid, l.info.num));
                }
                break;
            }
            case Req.FETCH_VIP_DATA_REQ:
            {
                VipData_Resp r = (VipData_Resp)resp;
                r.viplevel = vipLevel;
                r.vippoint = vipPoint;
                r.cancolvip = vipLevel > 0 && !vipChest;
                break;
            }
            case Req.RECHARGE_VIP_REQ:
            {
                int num = ((VipRecharge_Req)req).num;
                if (num <= 0 || gold < num)
                {
                    resp.errno = 3;
                    break;
                }
                gold -= num;
                vipPoint += num;
                vipLevel = Table("VipPrivilege").Count(c => int.Parse(c[2]) <= vipPoint);
                VipRecharge_Resp r = (VipRecharge_Resp)resp;
                r.viplevel = vipLevel;
                r.vippoint = vipPoint;
                PushDrop(1, gold, null);
                break;
            }
            case Req.COLLECT_VIP_CHEST_REQ:
                if (vipLevel == 0 || vipChest)
                {
                    resp.errno = 1;
                    break;
                }
                vipChest = true;
                PushDrop(0, 0, VipChest.Select(c => NewItem(c[0], c[1])).ToArray());
                break;
            case Req.FIRST_RECHARGE_REQ:
            {
                int num = ((Charge_Req)req).num;
                if (num <= 0)
                {
                    resp.errno = 2;
                    break;
                }
                gold += num;
                if (firstCharge == 0) firstCharge = 1;
                if (chargeReward == 0) chargeReward = 1;
                Charge_Resp r = (Charge_Resp)resp;
                r.flag = firstCharge;
                r.orangeflag = chargeReward;
                break;
            }
            case Req.CHARGECOLLECT_REQ:
                if (firstCharge != 1) resp.errno = firstCharge == 2 ? 7701 : 1;
                else firstCharge = 2;
                break;
            case Req.CHARGEEQUIEMENT_REQ:
                if (chargeReward != 1) resp.errno = chargeReward == 2 ? 7701 : 1;
                else chargeReward = 2;
                break;
        }
    }
}
