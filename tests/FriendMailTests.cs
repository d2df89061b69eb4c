/*
 * Tests the friend and mail screens against the in-process server, with a second raw TCP client
 * acting as another player. Write packs a request with MsgPackProtocol into a ring buffer, takes
 * the packed bytes back out and writes them to the socket under the given uin. After sending, the
 * tests wait on Game.Server.Handled, so the other player's requests are processed before the
 * game's own screens are used.
 */
using System.Net.Sockets;
using MsgPack;
using UnityEngine;
using Xunit;

public class FriendMailTests
{
    static void Write(NetworkStream stream, CmdRequest req, uint uin)
    {
        // Pack returns the packed length, and GetSizeDatas hands back the array and the offset
        // where those bytes sit in the 4096-byte ring.
        RingBuffer ring = new RingBuffer(4096);
        // uin is set before packing, so the server treats the request as coming from that player.
        req.uin = uin;
        int length = new MsgPackProtocol(ring).Pack(req);
        byte[] bytes = null;
        int at = 0;
        ring.GetSizeDatas(length, ref bytes, ref at);
        stream.Write(bytes, at, length);
    }

    [Fact]
    public void CapturedFriendsOwnerIsFoundAndTheFriendRescued()
    {
        SocialTests.Enter();
        Game.Server.Accounts.Create(87650001, "落难", 1, 0);
        Game.Server.Accounts.Create(87650002, "主人", 1, 0);
        using (TcpClient other = new TcpClient("127.0.0.1", Game.Server.Port))
        {
            // Another player makes the friend its worker.
            int handled = Game.Server.Handled;
            Write(other.GetStream(), new ActorList_Req(), 87650002);
            Write(other.GetStream(), new FriendAdd_Req { fuin = 87650001 }, 87650002);
            Write(other.GetStream(), new ArrestFriend_Req { fuin = 87650001 }, 87650002);
            // The wait ends only once Handled has grown by all three requests sent above.
            SocialTests.Until(() => Game.Server.Handled >= handled + 3);

            UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
            FriendData data = ui.friendData;
            // The game's own player adds the captured account as well, and the rescue starts from
            // the friend list once that friend is in it.
            FriendManager.Instance.ReqAddFriend(87650001, null);
            SocialTests.Until(() => data.friendlist.Count == 1);
            ui.OnSaveFriend(87650001);
            SocialTests.Until(() => Object.FindObjectOfType<FriendOwnerTip>() != null);
            FriendOwnerTip tip = Object.FindObjectOfType<FriendOwnerTip>();
            Assert.Contains("主人", tip.lbname.text);
            Assert.Equal(87650001u, tip.fuin);
            SocialTests.Click(tip, "Save");
            // Saving starts a fight; the wait ends once the game is in battle and the friend data
            // allows saving, and then the recorded fight must be a win.
            SocialTests.Until(() => ActorManager.Instance.IsBattleType && data.canSave);
            Assert.True(RecordCombat.Instance.bWin);
        }
    }

    [Fact]
    public void AddFriendButtonOpensTheWindowThatAddsAPlayerOnlineByName()
    {
        SocialTests.Enter();
        Game.Server.Accounts.Create(87650003, "同乡", 1, 0);
        using (TcpClient other = new TcpClient("127.0.0.1", Game.Server.Port))
        {
            int handled = Game.Server.Handled;
            Write(other.GetStream(), new ActorList_Req(), 87650003);
            // The actor list request must be handled first, so that the window can find 同乡 by name
            // as a player who is online.
            SocialTests.Until(() => Game.Server.Handled > handled);
            UIFriend ui = (UIFriend)FrameWork.Instance.hudModel.cmds["ShowFriendUI"].handle(true);
            EngineHost.RunFrames(2);
            SocialTests.Click(ui, "AddFriend");
            AddFriendUI add = Object.FindObjectOfType<AddFriendUI>();
            add.lbname.text = "同乡";
            SocialTests.Click(add, "Add");
            SocialTests.Until(() => ui.friendData.friendlist.Count == 1);
            // A player the server suggests and shows on the map is added by name while offline.
            SocialTests.Click(ui, "AddFriend");
            add = Object.FindObjectOfType<AddFriendUI>();
            add.lbname.text = "青锋";
            SocialTests.Click(add, "Add");
            SocialTests.Until(() => ui.friendData.friendlist.Count == 2);
        }
    }

    [Fact]
    public void WriteMailOpensFromTheListAndClosingReloadsTheList()
    {
        SocialTests.Enter();
        MailUI ui = (MailUI)FrameWork.Instance.hudModel.cmds["ShowMail"].handle(true);
        // The list must show two mails before Send opens the writer.
        SocialTests.Until(() => ui.GetComponentsInChildren<MailBar>().Length == 2);
        SocialTests.Click(ui, "Send");
        SendMail send = Object.FindObjectOfType<SendMail>();
        // Opening the writer from the list closes the list and records UIMain as the screen it
        // came from.
        Assert.Equal(UIMailType.UIMain, send.parentType);
        Assert.Null(Object.FindObjectOfType<MailUI>());
        SocialTests.Click(send, "Send");
        SocialTests.Click(send, "Close");
        Assert.Null(Object.FindObjectOfType<SendMail>());
        // Closing the writer brings up a new MailUI, so the reference is fetched again and the
        // reload of its list is waited for.
        ui = Object.FindObjectOfType<MailUI>();
        SocialTests.Until(() => ui.GetComponentsInChildren<MailBar>().Length == 2);
        Assert.Equal("开服奖励", ui.mailNode[0].GetComponentInChildren<MailBar>().title.text);
    }
}
