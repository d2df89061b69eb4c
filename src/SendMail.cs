/*
 * Mail compose window whose close handler returns to where it was opened from, the receive mail
 * window or the main mail view, by parentType.
 */
using UnityEngine;

public class SendMail : UIBase
{
    public UIMailType parentType;

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    void OnSend()
    {
    }

    void OnSendClose()
    {
        Close();
        if (parentType == UIMailType.UIReveive)
        {
            CreateUI<ReceiveMail>("Prefabs/UI/UIRevMail");
        }
        else if (parentType == UIMailType.UIMain)
        {
            MailManager.Instance.Show(true);
        }
    }
}
