/*
 * Button for the seven-day reward panel: ShowPanel opens the panel and stores it as the menu's
 * current pop-up, and SetBtnStatus switches the button between clickable and grayed.
 */
using UnityEngine;

public class SevenDayBtn : ActivityButton
{
    #region Init
    //-----------------------------------------------------------------------------------
    public UITexture btnIcon;
    public BoxCollider btnCollider;

    // Use this for initialization
    void Start()
    {
        base.Start();
    }


    // add panel
    void ShowPanel()
    {
        MenuHandler.Instance.curPopUI = SevenDayReward.Instance.ShowSevenDaysPanel();       
    }

    /// <summary>
    /// True calls SetTransparentColored on the icon material and enables the collider; false calls
    /// SetGrayShader and disables the collider so clicks are ignored.
    /// </summary>
    public void SetBtnStatus(bool status)
    {
        if (status)
        {
            SetTransparentColored(btnIcon.material);
            btnCollider.enabled = status;
        }
        else
        {
            SetGrayShader(btnIcon.material);
            btnCollider.enabled = status;
        }
    }

    #endregion
}
