/*
 * Makes a widget pulse forever by moving its alpha between max and min. The step speed grows each
 * frame and resets to 1 at each turn.
 */
using UnityEngine;

public class BlinkIcon : MonoBehaviour
{
    public UIWidget icon;
    public float max = 1.0f;
    public float min = 0.0f;

    float count = 0f;
    float a = 0f;
    bool reduce = true;

    void Start()
    {
        a = max;
    }

    void Update()
    {
        // The speed grows per frame rather than per second, so each fade speeds up as it goes and
        // finishes sooner at higher frame rates.
        count = count + 0.05f;

        if (reduce)
        {
            a = a - count * Time.deltaTime;

            if (a <= min)
            {
                reduce = false;
                count = 1f;
                a = min;
            }
        }
        else
        {
            a = a + count * Time.deltaTime;

            if (a >= max)
            {                
                count = 1f;
                reduce = true;
                a = max;
            }
        }

        icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, a);
    }
}
