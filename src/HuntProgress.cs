/*
 * Animates a progress slider that fills by itself and closes the panel at 0.99, while cycling dot
 * objects.
 */
using UnityEngine;

public class HuntProgress : UIBase
{
    public UISlider progress;
    public float curTime;
    public float pointTime;
    public float barLength;

    public GameObject point1;
    public GameObject point2;
    public GameObject point3;
    private int index = 1;

    void Start()
    {
        base.Start();
        curTime = Time.time;
        pointTime = Time.time;
    }

    void Update()
    {
        // Example: at 0.005 per step the bar needs about 198 steps from 0 to reach 0.99.
        if (barLength >= 0.99)
        {
            Close();
            return;
        }
        curTime += Time.deltaTime;
        pointTime += Time.deltaTime;
        if (curTime > 0.01)
        {
            barLength += 0.005f;
            progress.sliderValue = barLength;
            curTime = 0;
        }
        if (pointTime > 0.2)
        {
            // index runs 1, 2, 3 and wraps: 1 hides point2 and point3, 2 shows point2, 3 shows
            // both.
            if (index > 3)
            {
                index = 1;
            }
            SetPointNum();
            index++;
            pointTime = 0;
        }
    }

    private void SetPointNum()
    {
        if (index == 1)
        {
            NGUITools.SetActive(point2, false);
            NGUITools.SetActive(point3,false);
        }

        if (index == 2)
        {
            NGUITools.SetActive(point2,true);
            NGUITools.SetActive(point3,false);
        }

        if (index == 3)
        {
            NGUITools.SetActive(point2, true);
            NGUITools.SetActive(point3, true);
        }
    }
}
