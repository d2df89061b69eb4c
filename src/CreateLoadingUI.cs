/*
 * Creates the load-source UI from its prefab, sets it to zero percent, stores it in the LoadingUI
 * variable, and finishes right away.
 */
using UnityEngine;
using MsgPack;

[HutongGames.PlayMaker.ActionCategory("GameLogic")]
public class CreateLoadingUI : HutongGames.PlayMaker.FsmStateAction
{
    public HutongGames.PlayMaker.FsmObject LoadingUI;

    public override void OnEnter()
    {
        CreatLoading();
        Finish();
    }

	private void CreatLoading()
	{
		Debugger.Log("Create loadingUI" );
		LoadSourceUI ui = UIBase.CreateUI<LoadSourceUI>("Prefabs/UI/LoadSourceUI");
		ui.SetPercent(0);
		LoadingUI.Value = ui;
	}

}
