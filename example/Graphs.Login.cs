// The Login scene's graph: the FSM on the "World" object runs the update chain before the login screen.
// Net: the Wi-Fi warning (CheckNet). Card: the SD card (CheckEquip); EquipFail checks it again once its
// box is closed. Version: the update host's version file; a client newer than the device's leads to Crc
// (the CRC list), Ui (the loading screen) and Apk (DownApk: the patches or the whole client, then the
// install question); anything else (the same version, no answer) leads to Login. A failed download shows
// the action's message and, once closed, starts again from the CRC list. Login enables LoginWorld, whose
// Start opens the login screen.
using System.Xml;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static partial class Graphs
{
    static partial void Login(PlayMakerFSM owner)
    {
        LoginWorld world = owner.GetComponent<LoginWorld>();
        if (world == null)
            return;
        Fsm fsm = owner.Fsm;
        fsm.Name = "Update";
        FsmString versionStr = fsm.Variables.GetFsmString("versionStr");
        FsmString crcStr = fsm.Variables.GetFsmString("crcStr");
        FsmString msgStr = fsm.Variables.GetFsmString("msgStr");
        FsmObject loadingUI = new FsmObject();
        FsmEvent downloadFail = new FsmEvent("downloadFail"), equipFail = new FsmEvent("EquipFail");
        WWW version = null;
        MessageBox box = null;

        fsm.AddState("Net", new CheckNet()).Transitions[Fsm.FinishedEvent] = "Card";
        FsmState card = fsm.AddState("Card", new CheckEquip { EquipFail = equipFail });
        card.Transitions[Fsm.FinishedEvent] = "Version";
        card.Transitions["EquipFail"] = "Card";
        fsm.AddState("Version",
            new Do(f => version = new WWW(string.Format("{0}/Unity/Android/version.xml", Config.GetResAddress()))),
            new Until(f => version.isDone)).Transitions[Fsm.FinishedEvent] = "Check";
        FsmState check = fsm.AddState("Check", new Do(f =>
        {
            if (!string.IsNullOrEmpty(version.error))
                return;
            versionStr.Value = version.text;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(versionStr.Value);
            if (int.Parse(doc.SelectSingleNode("file/client").InnerText) > world.GetVersionCode())
                f.Event("Update");
        }));
        check.Transitions["Update"] = "Crc";
        check.Transitions[Fsm.FinishedEvent] = "Login";
        FsmState crc = fsm.AddState("Crc", new DownloadCRCFile { plat = "Android", versionStr = versionStr, crcStr = crcStr, downloadFail = downloadFail });
        crc.Transitions[Fsm.FinishedEvent] = "Ui";
        crc.Transitions["downloadFail"] = "Fail";
        fsm.AddState("Ui", new Do(f =>
        {
            if (loadingUI.Value != null)
                ((LoadSourceUI)loadingUI.Value).Close();
        }), new CreateLoadingUI { LoadingUI = loadingUI }).Transitions[Fsm.FinishedEvent] = "Apk";
        FsmState apk = fsm.AddState("Apk", new DownApk { LoadingUI = loadingUI, crcStr = crcStr, versionStr = versionStr, msgStr = msgStr,
            downloadFail = downloadFail, equipFail = equipFail });
        apk.Transitions["downloadFail"] = "Fail";
        apk.Transitions["EquipFail"] = "Card";
        fsm.AddState("Fail", new Do(f =>
        {
            box = MessageBox.Create(MsgBoxBtn.Single);
            box.Text = msgStr.Value;
        }), new Until(f => box.status != MsgBoxClick.None)).Transitions[Fsm.FinishedEvent] = "Crc";
        fsm.AddState("Login", new Do(f => world.enabled = true));
    }
}
