using UnityEngine;

/// <summary>
/// Displays frames per second in a label, averaged over updateInterval seconds of real time, only
/// while showFPS is on. The most recently awakened instance is exposed through Instance and cleared
/// on destroy.
/// </summary>
public class ShowFps : UIBase {
	public bool showFPS = false; 
	public UILabel label;
	public float updateInterval = 0.5F;
	public float fps;
	private float lastInterval;
	private int frames = 0;

	public static ShowFps Instance { get; private set; }
	void Awake()
	{
		Instance = this;
	}
	/// <summary>
	/// Start and OnDestroy hide UIBase's versions with new, so each calls the base explicitly.
	/// </summary>
	private new void Start () {
		base.Start();	
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}

	private new void OnDestroy()
	{
		base.OnDestroy();
		Instance = null;
	}

	void Update()
	{
		if (!showFPS) {
			return;
		}
		// While showFPS is off, frames are not counted but lastInterval stays put, so the first
		// reading after turning it on averages over the off period too.
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval)
		{
			// Example: 30 frames over 0.5 s gives 60; the label shows the truncated integer.
			fps = frames / (timeNow - lastInterval);
			frames = 0;
			lastInterval = timeNow;
			int num = (int)fps;
			label.text = num.ToString ();
		}
	}
}
