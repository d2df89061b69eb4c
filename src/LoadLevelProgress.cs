/*
 * Full-screen loading screen: Load starts an asynchronous scene load and Update drives the slider
 * from its progress. Instance points at the live panel and is cleared when it closes.
 */
using UnityEngine;

public class LoadLevelProgress : UIBase
{
    public static LoadLevelProgress Instance { get; private set; }
    public UISlider bar;
    public GameObject black;
    public UILabel label;
    AsyncOperation asyncOperation;
    bool begin;
    void Awake()
    {
        Instance = this;
        Vector3 v = bar.transform.localPosition;
        // Puts the bar 40 units above the bottom edge; at a 720-pixel screen height y becomes
        // -320.
        v.y = (int)(-Screen.height / 2f + 40f);
        this.bar.transform.localPosition = v;

        begin = false;
        //blackBackground
         black.transform.localScale = new Vector3(Screen.width, Screen.height, 1);

        OnUIClosed += ui => Instance = null;
    }

    static OnUIClose se;
    public void Load(string name)
    {
        bar.sliderValue = 0;
        begin = true;

        // The level-enter notice is skipped when FrameWork.Instance is null.
        if (FrameWork.Instance != null)
            FrameWork.Instance.EventLevelEnter(name);

        asyncOperation = Application.LoadLevelAsync(name);
    }

    void Update()
    {
        if (!begin)
            return;

        if (!asyncOperation.isDone)
        {
            // Progress is shown 0.2 ahead and capped at 1, so a reported 0.5 shows 0.7 and
            // anything from 0.8 shows full.
            bar.sliderValue = Mathf.Min(1, asyncOperation.progress + 0.2f);
        }
        else
        {
            bar.sliderValue = 1;
        }
    }
}
