/*
 * Shows the exp and practice rewards and raises RewardBtnClick when clicked; the event starts with
 * an empty handler so invoking it needs no null check.
 */
using UnityEngine;

public class RunOffPanel : UIBase
{
    public UILabel expLable;
    public UILabel pracLable;
    public event System.Action RewardBtnClick = () => { };

	// Use this for initialization
	void Start () {
        base.Start();
	}

    public void InitLables(int exp, int prac) 
    {
        string exitExp = "经验值:";
        string exitPrac = "修炼值:";

        expLable.text = exitExp + exp.ToString();
        pracLable.text = exitPrac + prac.ToString();
        
    }

    private void  Click()
    {
        RewardBtnClick();
    }
}
