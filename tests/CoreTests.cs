/*
 * Checks the game's core pieces through their public calls. The MsgPack protocol packs messages
 * into a RingBuffer frame that ObjectPacker unpacks through Codec's code tables, and
 * MsgPackDispatch delivers replies read back from that same buffer. MgLib's clock check, checksums
 * and patcher are run on real data, and the build's genuine record decides whether Game.Boot
 * leaves a FrameWork standing.
 */
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using MsgPack;
using Xunit;

public class CoreTests
{
    [Fact]
    public void RequestPackedByTheProtocolUnpacksEqualThroughCodecNames()
    {
        Game.Boot();
        RingBuffer ring = new RingBuffer(4096);
        SellItem_Req sent = new SellItem_Req();
        sent.equiplist = new SellItem[] { new SellItem { uid = 7, num = 2 } };
        sent.itemlist = new SellItem[] { new SellItem { uid = 9, num = 5 }, new SellItem { uid = 11, num = 1 } };
        int length = new MsgPackProtocol(ring).Pack(sent);

        byte[] bytes = null;
        int at = 0;
        Assert.True(ring.GetSizeDatas(length, ref bytes, ref at));
        // A frame opens with a two-byte big-endian length that counts those two bytes too, so the
        // body is read from at + 2 for length - 2 bytes.
        Assert.Equal(length, bytes[at] << 8 | bytes[at + 1]);
        // Field names are not written into the frame; the Decode below turns each field code back
        // into its name through the type's table in Codec.unabrMap.
        Assert.DoesNotContain("equiplist", Encoding.ASCII.GetString(bytes, at, length));
        ObjectPacker packer = new ObjectPacker { Decode = (t, code) => Codec.unabrMap[t][code] };
        SellItem_Req got = (SellItem_Req)packer.Unpack(typeof(SellItem_Req), bytes, at + 2, length - 2);

        Assert.Equal(new[] { sent.cmd, sent.seq, sent.svr }, new[] { got.cmd, got.seq, got.svr });
        Assert.Equal(new[] { 7, 2 }, new[] { got.equiplist[0].uid, got.equiplist[0].num });
        Assert.Equal(new[] { 9, 5, 11, 1 }, new[] { got.itemlist[0].uid, got.itemlist[0].num, got.itemlist[1].uid, got.itemlist[1].num });

        // the tables loaded for some types skip the file's other types
        Codec.ShutDown();
        // Load with a type list fills both maps with just those types, as the two key checks show.
        Codec.Load(new[] { typeof(SellItem_Req) });
        Assert.Equal(new[] { typeof(SellItem_Req) }, Codec.abrMap.Keys);
        Assert.Equal(new[] { typeof(SellItem_Req) }, Codec.unabrMap.Keys);
    }

    [Fact]
    public void ReplyWithANestedArrayIsDispatchedAfterOneNobodyListensTo()
    {
        Game.Boot();
        MsgPackProtocol protocol = new MsgPackProtocol(new RingBuffer(4096));
        MsgPackDispatch dispatch = new MsgPackDispatch();
        protocol.SetMsgListener(dispatch);
        TaskList_Resp got = null;
        dispatch.AddListener(new TaskList_Resp(), m => got = (TaskList_Resp)m);
        TaskList_Resp sent = new TaskList_Resp { lastid = 3, errno = 2 };
        sent.quests = new TQuestData[] { new TQuestData { id = 1, taskid = 1001, status = 2 } };

        // DonateEquip_Resp has no listener; packing it first shows that an undelivered frame is
        // still consumed and does not hold up the TaskList_Resp behind it. The protocol reads back
        // from the same ring buffer it packs into.
        protocol.Pack(new DonateEquip_Resp());
        protocol.Pack(sent);
        for (int i = 0; i < 2; i++)
        {
            // Each pass needs a full header and the whole body before UnPack hands the message to
            // the dispatch.
            Assert.True(protocol.UnPackHeader() > 0 && protocol.IsRecvCompletion());
            protocol.UnPack();
        }

        Assert.Equal(new[] { 3, 2, 1001, 2 }, new[] { got.lastid, got.errno, got.quests[0].taskid, got.quests[0].status });
    }

    [Fact]
    public void SpeedCheckAgreesWithTheRealClockAndCatchesOneRunningAhead()
    {
        Game.Boot();
        // The predicate never holds, so exactly 40 frames run, and the speed check must log
        // nothing over them.
        EngineHost.RunUntil(() => false, 40);
        Assert.NotNull(FrameWork.Instance);
        Assert.DoesNotContain("super checkTime hack", Game.Log.ToString());

        Thread.Sleep(1100);
        // A clock reported five seconds past the real elapsed milliseconds must be answered with
        // -1.
        int ahead = (int)(Time.realtimeSinceStartup * 1000) + 5000;
        Assert.Equal(-1, MgLib.StartClock(ahead));
    }

    [Fact]
    public void DownApkCrcAndPatchCallsDoTheRealWork()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        string old = Path.Combine(dir, "old.apk"), patch = Path.Combine(dir, "p"), made = Path.Combine(dir, "new.apk");
        File.WriteAllText(old, "123456789");
        // "123456789" is the standard CRC-32 check input, whose value is CBF43926; the file and
        // the APK checksum must both give it.
        Assert.Equal("CBF43926", ((uint)MgLib.CRC32_FileCheckSum(old)).ToString("X8"));
        Assert.Equal(0xCBF43926u, (uint)MgLib.CRC32_ApkCheckSum(old));

        // Read against the expected result, the records after the header are: copy 4 bytes from
        // offset 0 ("1234"), append the 3 bytes "abc", then copy 3 bytes from offset 6 ("789").
        using (BinaryWriter w = new BinaryWriter(File.Create(patch)))
        {
            w.Write(Encoding.ASCII.GetBytes("MGPATCH1"));
            w.Write((byte)'C'); w.Write(0u); w.Write(4u);
            w.Write((byte)'A'); w.Write(3u); w.Write(Encoding.ASCII.GetBytes("abc"));
            w.Write((byte)'C'); w.Write(6u); w.Write(3u);
        }
        Assert.Equal(0, MgLib.ApkPatch(old, made, patch));
        Assert.Equal("1234abc789", File.ReadAllText(made));
    }

    [Fact]
    public void GenuineCheckPassesForTheBuildAndDestroysTheGameOnAWrongRecord()
    {
        Game.Boot();
        Assert.NotNull(FrameWork.Instance);

        string record = typeof(FrameWork).Assembly.Location + ".genuine";
        string kept = File.ReadAllText(record);
        // The record is overwritten with 64 zeros and restored in finally, since every later boot
        // in the process reads this same file.
        File.WriteAllText(record, new string('0', 64));
        try { Game.Boot(); }
        finally { File.WriteAllText(record, kept); }
        // With a wrong record the boot leaves no FrameWork and writes its refusal line to the log.
        Assert.Null(FrameWork.Instance);
        Assert.Contains("Application is Cracked", Game.Log.ToString());
    }
}
