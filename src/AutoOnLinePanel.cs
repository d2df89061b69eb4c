/*
 * Auto online panel. Mask clicks close it only while auto online is not running; it opens an
 * accelerator picker popup and turns the picks into accelerate requests, and it shows the icon of
 * the chosen accelerator type. The popup reference is cleared when the popup closes, so a new one
 * can be opened later.
 */
using UnityEngine;

public class AutoOnLinePanel : UIBase
{
    public UILabel accLeftCount;
    public UILabel remainTimeLbl;
    public UILabel accAutoTime;
    public UILabel autoSpeed;
    public AutoPopup popUpTip;
    public UITexture selecetAcc;
    
    private string higherPath = "UI/Icon/icon_th_guajijiasufu_gaoji";
    private string lowerPath = "UI/Icon/icon_th_guajijiasufu_diji";
    
    private void Start()
    {
        base.Start();
        ResetButtonMessage();
    }

    private void ResetButtonMessage()
    {
        if (beMaskWin) {
            maskWin.target = gameObject;
            // Clicks on the background mask go to CloseAutoPanel instead of closing the panel
            // directly.
            maskWin.functionName = "CloseAutoPanel";
        }
    }

    private void CloseAutoPanel()
    {
        // The panel stays open while auto online is active.
        if (AutoOnLineManager.Instance.IfAutoOnLine())
            return;
       
        Close();
    }
    
    private void StopAutoOnLine()
    {
        // With auto time remaining the session is stopped and the panel stays open; otherwise the
        // panel just closes.
        if (ActorManager.Instance.leftAutoTime > 0)
            AutoOnLineManager.Instance.StopAutoOnLine();
        else
            Close();
    }

    private void OnUseAccClicked()
    {
        // Only one popup exists at a time; its buttons call back into this panel by method name,
        // with 2 for the higher and 1 for the lower accelerator.
        if (popUpTip == null) {
            popUpTip = UIBase.CreateUI<AutoPopup>("Prefabs/UI/AutoPopup");
            popUpTip.OnUIClosed += new OnUIClose(OnPopupClosed);
            popUpTip.higherButton.target = gameObject;
            popUpTip.lowerButton.target = gameObject;
            popUpTip.higherButton.functionName = "OnHigherClicked";  
            popUpTip.higherButton.data = 2;  
            popUpTip.lowerButton.functionName = "OnLowerClicked"; 
            popUpTip.lowerButton.data = 1;
            popUpTip.higherNum.text = AutoOnLineManager.Instance.GetHigherAccNum().ToString();
            popUpTip.lowerNum.text = AutoOnLineManager.Instance.GetLowerAccNum().ToString();
        }
    }
    
    private void OnReduceAnHourClicked()
    {
        AutoOnLineManager.Instance.RequestReduceAnHour(); 
    }

    private void OnHigherClicked(object sender)
    {
        popUpTip.Close ();
        // The first argument is the accelerator type, 2 for higher and 1 for lower, with a count
        // of 1.
        AutoOnLineManager.Instance.RequestUseAccelerate(2, 1);
    }

    private void OnLowerClicked()
    {
        popUpTip.Close ();
        AutoOnLineManager.Instance.RequestUseAccelerate(1, 1);  
    }

    private void OnPopupClosed(UIBase ui)
    {
        // Dropping the reference lets OnUseAccClicked create a fresh popup next time.
        if (popUpTip != null)
            popUpTip = null;
    }
        
    public void SetAccIcon(AccAutoType type)
    {
        if (type == AccAutoType.Higher) {
            SetUITexIcon(selecetAcc, higherPath);
        } else {
            SetUITexIcon(selecetAcc, lowerPath);
        }
    }

}
