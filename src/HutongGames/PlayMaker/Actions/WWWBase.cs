using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Base of the actions that fetch an asset bundle through DownLoad: GetAssetBundle starts the
	/// download, OnUpdate waits for it and then puts the bundle's main asset into gameObject and
	/// sets wwwOver.
	/// </summary>
	public abstract class WWWBase : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[Tooltip("The main asset of the bundle, or the object used instead of it.")]
		public FsmGameObject gameObject;

		protected WWW wwwObject;
		protected bool wwwOver;
		private string wwwName;

		public override void Reset()
		{
			wwwObject = null;
			wwwOver = false;
		}

		protected void GetAssetBundle(string name)
		{
			wwwOver = false;
			wwwName = name;
			wwwObject = DownLoad.Load(name);
			if (wwwObject == null)
			{
				Debugger.LogError("Asset bundle {0} can not be loaded", name);
			}
		}

		public override void OnUpdate()
		{
			if (wwwOver || wwwObject == null || !wwwObject.isDone)
			{
				return;
			}

			if (!string.IsNullOrEmpty(wwwObject.error))
			{
				Debugger.LogError("Download {0} failed: {1}", wwwName, wwwObject.error);
				wwwObject = null;
				return;
			}

			AssetBundle bundle = wwwObject.assetBundle;
			if (bundle != null)
			{
				gameObject.Value = bundle.mainAsset as GameObject;
			}
			wwwOver = true;
		}
	}
}
