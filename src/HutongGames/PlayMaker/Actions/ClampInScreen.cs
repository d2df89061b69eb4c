/*
 * Clamps a position vector so the orthographic main camera stays inside the area covered by the
 * object tagged World. The bounds are worked out from the World's scale, the camera's orthographic
 * size and the screen aspect ratio. The vector is clamped once on entry or, with everyFrame, on
 * every update.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.UI)]
	[Tooltip("Clamps the position of ortho camera in screen.")]
	public class ClampInScreen : FsmStateAction
	{
	    [RequiredField]
        [UIHint(UIHint.Variable)]
        public FsmVector3 vector3Variable;
        
	    [UIHint(UIHint.Variable)]
        [RequiredField]
	    public float maxX;

        [UIHint(UIHint.Variable)]
        [RequiredField]
	    public float maxZ;

		public bool everyFrame;
        private float fx;
        private float fz;
        float size;

		public override void Reset()
		{
			vector3Variable = null;
			everyFrame = false;
		}

		public override void OnEnter()
		{
			size = UnityEngine.Camera.main.orthographicSize;
			
			UnityEngine.GameObject c = UnityEngine.GameObject.FindGameObjectWithTag ("World");

			UnityEngine.Vector3 scale = c.transform.localScale;
			// OnEnter overwrites any inspector value here. For example, scale.x 4 gives maxX = 4 *
			// 50 / 2 = 100.
			maxX = scale.x * 50.0f / 2; 
			maxZ = scale.z * 50.0f / 2;

            DoClamp();

			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoClamp();
		}

		private void DoClamp()
		{
		    //maxZ > size 的区域看到部分背景
		    fz = maxZ / 2 - size;
            fz = UnityEngine.Mathf.Max(0, fz);

            //maxX > 16:9 的大小水平的区域看到部分背景
		    fx = UnityEngine.Mathf.Abs(maxX / 2 - size * UnityEngine.Screen.width / UnityEngine.Screen.height);
            fx = UnityEngine.Mathf.Max(0, fx);

            // Example: maxZ 100 and size 5 give fz = 50 - 5 = 45, so z stays in [-45, 45]. On a
            // 16:9 screen with maxX 100, fx = |50 - 8.89| ≈ 41.1.
            UnityEngine.Vector3 tmp = vector3Variable.Value;
            tmp.z = UnityEngine.Mathf.Clamp(tmp.z, -fz, fz);
			tmp.x = UnityEngine.Mathf.Clamp(tmp.x, -fx, fx);
            vector3Variable.Value = tmp;
		}

	}
}
