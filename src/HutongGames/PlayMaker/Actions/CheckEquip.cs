/*
 * Checks storage before resource downloads: the SD card must be mounted and must report more than
 * 10 * 1024 * 1024 free. If both checks pass, the action finishes at once. If either fails, a
 * single-button message box describes the problem and the action stays running. Closing the box
 * sends the EquipFail event, which lets the state machine leave through that transition.
 */
using System;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameLogic")]
	public class CheckEquip : FsmStateAction
	{
		private bool isEnough;
		private bool sdcar;
        public FsmEvent EquipFail;

        public override void OnEnter()
        {
            // Both flags reset to true on each entry. A failed check clears its flag and returns
            // without calling Finish, so only the box's close callback ends this state.
            isEnough = true;
            sdcar = true;
            if (!IsSDCardMount())
            {
                sdcar = false;
                return;
            }
            if (!IsfreeSize())
            {
                isEnough = false;
                return;
            }
            Finish();
            
        }

        private void ShowFreeSize(params string[] s)
        {
            World world = World.GetWorld();
            Debugger.Log("free size is {0}",world.GetSDCardFreeSize());
        }
        /// <summary>
        /// Finds World by its tag on every call. When it returns false, it also opens the
        /// not-mounted box and hooks ShowSDboxClose to the box's close event.
        /// </summary>
        private bool IsSDCardMount()
        {
            UnityEngine.GameObject o = UnityEngine.GameObject.FindGameObjectWithTag("World");
            World world = o.GetComponent<World>();
            if (world.IsSDCardMount())
            {
                Debugger.Log("sdcar can use!");
                return true;
            }
            else
            {
                Debugger.Log("sdcar can't use!");
                // The box is not stored anywhere. Only its close callback matters, and that
                // callback fires EquipFail.
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = string.Format("sd卡尚未挂载,可能是手机连接电脑的原因造成的，请将手机断开连接，否则会影响资源下载");
                box.OnUIClosed = ShowSDboxClose;
                return false;
            }
        }

        private bool IsfreeSize()
        {
            UnityEngine.GameObject o = UnityEngine.GameObject.FindGameObjectWithTag("World");
            World world = o.GetComponent<World>();
            long free_size = world.GetSDCardFreeSize();
            // 10 * 1024 * 1024 = 10485760. The free size must be strictly greater than this, so a
            // value exactly equal to it fails the check.
            long max_size = 10 * 1024 * 1024;
            if (free_size > max_size)
            {
                Debugger.Log("size is {0}", free_size);
                return true;
            }
            else
            {
                Debugger.Log("size is {0}", free_size);
                MessageBox box = MessageBox.Create(MsgBoxBtn.Single);
                box.Text = string.Format("sd卡存储空间不足,导致游戏不能正常运行！");
                box.OnUIClosed = ShowSizeBoxClose;
                return false;
            }

        }
        /// <summary>
        /// Both close handlers send the same event, so the failure transition cannot tell which
        /// check failed.
        /// </summary>
        private void ShowSizeBoxClose(UIBase ui)
        {
            Fsm.Event(EquipFail);
        }
        private void ShowSDboxClose(UIBase ui)
        {
            Fsm.Event(EquipFail);
        }

        public override void OnUpdate()
        {
            if (!isEnough)
            {
                return;
            }
            if(!sdcar)
            {
                return;
            }
        }
    }
}
