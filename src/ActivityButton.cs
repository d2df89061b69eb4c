/*
 * Lays out a row of activity buttons from right to left. Each button joins one static list on its
 * first Init, the list is re-sorted by order, and active entries get slots one step apart along x.
 * Showing or hiding a button reruns the layout, and CloseButtons closes every listed button and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityBar : MonoBehaviour
	{
		public UILabel type;

		public UILabel time;

		public UILabel reward;

		public GameObject press;

		public GameObject unpress;

		public UIButtonIntProxy go;
	}
	
	public class ActivityButton : UIBase
	{
		/// <summary>
		/// Shared by every ActivityButton, so one layout pass places all of them.
		/// </summary>
		public static List<Transform> activityButtonList = new List<Transform>();
		
		public int order;
		
		//手动保存的位置
		public Vector3 savedBtnPos = new Vector3();
		
		//临时隐藏的位置
		public Vector3 hidePos = new Vector3(0, 60000, 0);
		
		//横向按钮间距
		private float xPosDiff = 70f;
		
		//起始位置
		public Vector3 basePos = new Vector3(-130, -35, 100);
		
		protected override void Init()
		{
            if (!beInit)
            {
                // On screens 1200 pixels wide or more, the start point and spacing grow by half.
                // The int casts truncate, so -35 becomes -52 and 70 becomes 105. beInit stops this
                // from compounding on later Init calls.
                if (Screen.width >= 1200)
                {
                    basePos.x = (int)(basePos.x * 1.5f);
                    basePos.y = (int)(basePos.y * 1.5f);
                    xPosDiff = (int)(xPosDiff * 1.5f);
                }
                AddToTransformList();
                beInit = true;
            }
		}
		
		private static int Compare(Transform l, Transform r)
		{
			ActivityButton rx = l.GetComponent<ActivityButton>();
			ActivityButton ry = r.GetComponent<ActivityButton>();
			// Sorts by ascending order. Each transform must carry an ActivityButton for its order
			// to be read.
			return rx.order - ry.order;
		}
		
		private void AddToTransformList()
		{
			if (transform != null)
			{
				activityButtonList.Add(transform);
				activityButtonList.Sort(Compare);
				SetPos();
			}
		}
		
		/// <summary>
		/// A button that goes with its scene (a fight's level-up shows one there) leaves the shared
		/// list with it.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			RemoveFromTransformList();
		}

		protected void RemoveFromTransformList()
		{
			if (activityButtonList.Count == 0)
				return;
			
			if (transform == activityButtonList[0])
			{
				activityButtonList.Remove(transform);
				return;
			}
			
			if (activityButtonList.Remove(transform))
			{
				if (activityButtonList.Count > 0)
				{
					foreach (Transform btn in activityButtonList)
					{
						if (btn == transform)
						{
							Vector3 pos = basePos;
							pos.x = basePos.x - order * xPosDiff;
							pos.z = 100;
							btn.localPosition = pos;
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
        /// 设置是否可见,同时设置位置
        /// </summary>
        public void SetVisible(bool status)
        {
            // Activation is set first because SetPos reads activeSelf to choose which buttons take
            // a slot.
            gameObject.SetActive(status);
			SetPos();
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        private void SetPos()
        {
			int index = 0;
            foreach(Transform i in activityButtonList)
            {
                if (i.gameObject.activeSelf)
                {
                    // Hidden buttons leave no gap: with unscaled values, three active buttons land
                    // at x -130, -200 and -270 in list order. This instance's basePos and spacing
                    // are used for every button.
                    float posX = basePos.x - xPosDiff * index;
                    i.localPosition = new Vector3() { x = posX, y = basePos.y, z = 100};
					index++;
                }
            }
        }
		
		public static void CloseButtons()
		{
			foreach (Transform i in activityButtonList)
			{
				if (i != null)
				{
					ActivityButton rx = i.GetComponent<ActivityButton>();
					rx.Close();
				}
			}
			activityButtonList.Clear();
		}
	}
