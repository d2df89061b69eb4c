/*
 * Provides the battle map GameObject for the current fight and drives the loading bar. OnEnter
 * picks a map id, resolves its name through WorldMgr, and either takes a pooled map or starts an
 * asset bundle download through WWWBase. OnUpdate moves the bar forward each frame and, during a
 * download, lets the base class process it. Once the bar is full and wwwOver is set, DoFinish
 * copies a downloaded map and finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.StateMachine)]
	[Tooltip("Get BattleMap Prefab")]
	public class GetBattleMap : WWWBase
	{
		[ActionSection("Save MapName")]
		[UIHint(UIHint.Variable)]
		[Tooltip("save map name")]
		public FsmString mapName;

		private LoadLevelProgress lp;
		/// <summary>
		/// True when the map came from GameObjectPool. False means gameObject holds the downloaded
		/// source, which DoFinish clones before use.
		/// </summary>
		private bool beCache;
		
		public override void Reset()
		{
			beCache = true;
			base.Reset();
		}
		
		public override void OnEnter()
		{
			beCache = true;
			// The id stays -1 when battleMap is neither empty nor "Dungeon".
			int nMapId = -1;
			if (FrameWork.Instance.battleMap == string.Empty)
			{
				// if in monstertower
				if (MonsterTowerManager.Instance.bTower)
				{
					nMapId = 77;
				}
				else
				{
					nMapId = WorldMgr.Instance.MapId;
				}
			}
			else if (FrameWork.Instance.battleMap == "Dungeon")
			{
				nMapId = Dungeon.Instance.MapId;
			}

			lp = LoadLevelProgress.Instance;
			lp.bar.sliderValue = 0.0f;
			lp.label.text = "加载地图";

			string strWwwName = WorldMgr.Instance.GetBattleMapName(nMapId);
			mapName.Value = strWwwName;

			GameObject map = GameObjectPool.AllocateMap(strWwwName);
			if (map == null)
			{
				beCache = false;
				wwwOver = false;
				GetAssetBundle(strWwwName);
			}
			else
			{
				wwwOver = true;
				gameObject.Value = map;
				map.name = strWwwName;
				beCache = true;
			}
		}
		
		protected void DoFinish()
		{
			if (!beCache)
			{
				GameObject sourceMap = gameObject.Value;
				
				// The downloaded object is cloned at its own position and rotation, and the clone
				// replaces it in gameObject under the stored map name.
				GameObject map = UnityEngine.Object.Instantiate(sourceMap, sourceMap.transform.position, sourceMap.transform.rotation) as GameObject;
				map.name = mapName.Value;
				gameObject.Value = map;
				
			}
			Finish();
		}
		
		private void SetProgress()
		{
			float speed = 60f;
			if (lp.bar.sliderValue >= 1.0f && wwwOver)
			{
				DoFinish();
			}
			if (ShowFps.Instance != null)
			{
				speed = Mathf.Max(20f, ShowFps.Instance.fps);
			}
			// At 60 fps the bar grows by 3.6/60 = 0.06 per frame and reaches 1 in about 17 frames.
			// Rates below 20 fps count as 20, giving 0.18 per frame.
			float val = lp.bar.sliderValue + 3.6f / speed;
			if (!beCache && wwwObject != null)
			{
				// During a download, the bar never runs ahead of the WWW progress.
				val = Mathf.Min(wwwObject.progress, val);
			}
			lp.bar.sliderValue = val;
		}
		
		public override void OnUpdate()
		{
			SetProgress();
			if (!beCache)
			{
				base.OnUpdate();
			}
		}
	}
}
