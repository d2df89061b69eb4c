/*
 * Checks whether WIFI is on through the World component. If it is, the action finishes at once. If
 * not, a single-button message box opens and the action finishes as soon as the box's status
 * leaves None, whatever button was clicked.
 */
using System;
using System.IO;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameLogic")]
	public class CheckNet: FsmStateAction
	{
        private MessageBox box;

        public override void OnEnter()
        {

            GameObject o = GameObject.FindGameObjectWithTag("World");
            World world = o.GetComponent<World>();
            if (world.IsWIFIOpen())
            {
                Finish();
            }
            else
            {
                box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = "你没有打开WIFI环境，是否要继续游戏";
            }
        }

        public override void OnUpdate()
        {
            // The box is null when WIFI was on, and then the action has already finished in
            // OnEnter.
            if (box != null && box.status != MsgBoxClick.None)
            {
                Finish();
            }
        }
	}


}
