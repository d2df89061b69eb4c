/*
 * Scrolls a notice label leftward like a marquee and wraps it back to the right, counting each
 * full pass in NotificationSystem.Instance.notifyTimes.
 */
using UnityEngine;

public class SystemNotifyItem : UIBase
{
    public UILabel noticeText;
    private float curTime;
    private float total;
    public UIFont textFont;
    public float bgLength = 400;

    void Start()
    {
        base.Start();
        curTime = Time.realtimeSinceStartup;
        Vector2 a = textFont.CalculatePrintedSize(noticeText.text, true, UIFont.SymbolStyle.None);
        // Scroll distance estimate: printed width times 20 (30 in HD), rounded up; e.g. a width of
        // 12.3 gives 246.
        total = (int)System.Math.Ceiling(System.Convert.ToDecimal(a.x * 20));
        if (Hud.IsHD()) 
        {
            bgLength = 640;
            total = (int)System.Math.Ceiling(System.Convert.ToDecimal(a.x * 30));
        }
    }

    void Update()
    {
        // Steps at most every 0.05 s of real time, so the label keeps moving when timeScale is 0;
        // each step moves 3 units, or 4 in HD.
        if (Time.realtimeSinceStartup - curTime > 0.05)
        {
            Vector3 tmp = noticeText.transform.localPosition;
            // Once the text's end has passed the background's left edge at −bgLength/2, the text
            // restarts from the right edge at +bgLength/2.
            if (tmp.x + total + bgLength * 0.5f <= 0)
            {
                tmp.x = bgLength * 0.5f;
                //增加跑马灯循环次数
                NotificationSystem.Instance.notifyTimes++;

                noticeText.MakePixelPerfect();
                noticeText.MakePositionPerfect();
            }
            if (Hud.IsHD())
            {
               
                tmp.x -= 4;
            }
            else
            {
                tmp.x -= 3;
            }
            noticeText.transform.localPosition = tmp;
            curTime = Time.realtimeSinceStartup;
        }
    }
}
