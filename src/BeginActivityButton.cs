/// <summary>
/// Activity button that opens the charge collect system when clicked.
/// </summary>
public class BeginActivityButton : ActivityButton
{
    void Start ()
    {
        base.Start();    
    }
    
    void OnBtnClick() {
        ChargeCollectSystem.Instance.Show(true);
    } 
}
