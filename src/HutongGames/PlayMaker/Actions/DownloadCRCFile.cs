/*
 * Downloads crcfile.xml for the chosen platform and stores its text in crcStr. OnEnter starts a
 * WWW request at the address built from Config.GetResAddress. OnUpdate then polls that request
 * every frame. It sends downloadFail if there is no request or it reports an error, and it
 * finishes once the request is done and its text has been copied.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using MsgPack;
using System;
using System.Xml.Serialization;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameLogic")]
	public class DownloadCRCFile : FsmStateAction
	{
		[RequiredField]
		public FsmString plat;
		[RequiredField]
		public FsmString versionStr;
		[RequiredField]
		public FsmString crcStr;
		public FsmEvent downloadFail;
		WWW crcData;

		public override void OnEnter(){
			LoadCRCData();
		}

		void LoadCRCData()
		{
			// With a resource address of R and plat set to "Android", the request goes to
			// R/Unity/Android/crcfile.xml.
			string url = string.Format("{0}/Unity/{1}/crcfile.xml",Config.GetResAddress(),plat.Value);
			crcData = new WWW(url);
			Debugger.Log ("start download crcfile.xml");
		}

		void DownloadCRC(){
			if (crcData == null) {
				Debugger.Log ("crcData is Null!");
				Fsm.Event (downloadFail);
				return;
			}
			if (crcData.error != null) {
				Fsm.Event (downloadFail);
				return;
			}
			if(!string.IsNullOrEmpty(crcData.error))
			{
				Debugger.Log ("download {0} fail",crcData.url);
				Fsm.Event (downloadFail);
				return;
			}
			// While the request is still running, nothing happens and the action stays active
			// until a later frame.
			if(crcData.isDone)
			{
				Debugger.Log ("download crcfile.xml finish!");
				try
				{
					crcStr.Value = crcData.text;
				}catch(Exception ex)
				{
					Debugger.Log (ex.Message);
					Fsm.Event (downloadFail);
					return;
				}
				Finish();
			}
		}
			
		public override void OnUpdate()
		{
			DownloadCRC ();
		}
	}
}
