/*
 * Shows a random line from strMsg and offers a fight or no-fight choice. Each choice raises its
 * event, which starts with an empty handler and needs no null check, then closes.
 */
using UnityEngine;

public class FightBtnUI : UIBase
{
    public event System.Action OnFight = delegate () { };
    public event System.Action OnNoFight = delegate () { };

    public UILabel lblMsg;
    // 打……打……打……打劫！
    // IP、IC、IQ卡，通通告诉我密码！
    // 此路是我开，此树是我栽，要想过此路，留下买路财！
    private string[] strMsg = new string[] { "打……打……打……打劫！", "IP、IC、IQ卡，通通告诉我密码！", "此路是我开，此树是我栽，要想过此路，留下买路财！"};
    void Fight()
    {
        OnFight();
        Close();
    }

    void NoFight()
    {
        OnNoFight();
        Close();
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        int i = Random.Range(0, strMsg.Length);
        lblMsg.text = strMsg[i];
    }
}
