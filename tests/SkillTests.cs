/*
 * Checks the skill panel's book and acupoint actions against the main player's data. Helpers send
 * UI messages or clicks and then run three frames, so the panel can react before the next step.
 * Until waits for a server reply that changes PlayerData.
 */
using System;
using UnityEngine;
using Xunit;

public class SkillTests
{
    static void Frames(Component ui, string message, int n)
    {
        // The int goes along as the message argument, here the index of the icon or bar clicked.
        ui.SendMessage(message, n);
        EngineHost.RunFrames(3);
    }

    static void Click(Component ui, string path)
    {
        ui.transform.Find(path).gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineHost.RunFrames(3);
    }

    static void Until(Func<bool> done)
    {
        // Real time passes between frames, so that the server stand-in's replies arrive under load.
        Assert.True(EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(2); return done(); }, 1000), Game.Log.ToString());
        // Three frames after the condition holds let the panel redraw from the changed data.
        EngineHost.RunFrames(3);
    }

    [Fact]
    public void EquipUpgradeAndForgetABookThenUpgradeAnAcupoint()
    {
        Game.Login();
        // Opens the panel through the HUD command table, the same way as its HUD button.
        SkillPanel ui = (SkillPanel)FrameWork.Instance.hudModel.cmds["ShowSkillPanel"].handle(true);
        EngineHost.RunFrames(3);
        PlayerData main = ActorManager.Instance.GetMainPlayer();
        Click(ui, "Tabs/Tab2");
        Frames(ui, "ClickIcon", 0);
        Click(ui.practiceItem.fwc, "Forget");
        // the reply closes the book's window
        Until(() => main.equiptBooks[0] == 0 && ui.practiceItem.fwc == null);

        Frames(ui, "ClickBookBar", 0);
        Click(ui.practiceItem.fwc, "Forget");
        Until(() => main.equiptBooks[0] == 1);
        Assert.Contains(101, main.skills);
        Assert.Equal(1, ui.practiceItem.troughs[0].bookId);

        // Upgrading book 1 to 2 costs 100 exercise, from 300 down to 200, and swaps skill 101 for
        // 102.
        Assert.Equal(300, main.exercise);
        string des = GameObject.Find("UpgradeButton0").GetComponent<BookBar>().lblDes.text;
        Frames(ui, "ClickUpgrade", 0);
        Until(() => main.equiptBooks[0] == 2);
        Assert.Equal(new[] { 102 }, main.skills.ToArray());
        Assert.Equal(2, ui.practiceItem.troughs[0].bookId);
        Assert.Equal(200, main.exercise);
        Assert.NotEqual(des, GameObject.Find("UpgradeButton0").GetComponent<BookBar>().lblDes.text);

        Frames(ui, "ClickEquiptBook", 0);
        // Confirms the unequip prompt; removing the book must also drop its skill.
        LoginScene.Type("click Both/Ok");
        Until(() => main.books.Count == 0);
        Assert.Empty(main.skills);
        Assert.Equal(0, main.equiptBooks[0]);

        Click(ui, "Tabs/Tab3");
        Frames(ui, "ClickAcupunture", 0);
        Click(ui.acupunctureItem.fw, "Upgrade");
        Until(() => main.cave == 1);
        Assert.Equal(1, ui.acupunctureItem.map.sprites[0].id);
        // The acupoint upgrade costs 50 more exercise, from 200 down to 150.
        Assert.Equal(150, main.exercise);
    }
}
