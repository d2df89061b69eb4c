/*
 * Sign-in entry button that shows its rotating frame when SignInSys allows it, and opens the
 * sign-in panel as the current popup.
 */
using UnityEngine;

public class SignInEnterBtn : ActivityButton
{
    public GameObject rotateFrame;

    void Start()
    {
        base.Start();
        SetAnimVisble(SignInSys.Instance.CanShowSignBtnAnim());
    }

    public void SetAnimVisble(bool value)
    {
        NGUITools.SetActive(rotateFrame, value);
    }

    void OnBtnClick()
    {
        MenuHandler.Instance.curPopUI = SignInSys.Instance.ShowSignInPanel();
    }
}
