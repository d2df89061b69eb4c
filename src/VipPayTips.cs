/*
 * When OK is pressed, finds the World-tagged object, opens its Apple pay UI with the selected
 * login id, and closes the dialog.
 */
using UnityEngine;

public class VipPayTips : UIBase 
{
	void Start () 
	{
        base.Start();
	}
    void OnCancel()
    {
        base.Close();
    }

	//执行购买操作
    void OnOk()
    {
        var world =  GameObject.FindGameObjectWithTag("World").GetComponent<World>();
        string id = LoginSystem.Instance.selectedId.ToString();
        world.ShowApplePayUI(id);
        base.Close();

    }
}
