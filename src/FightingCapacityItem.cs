/*
 * Counts a combat-power number up from FightingCapacity.Instance.lastFCNub towards curFCNum, then
 * fades out and closes. ParseFC stores the digits in reversed char arrays, so index 0 is the ones
 * digit. Every 0.05 s Update calls SetLable, which steps the digits, and then rebuilds the label.
 * When length drops below zero, the current value is saved as the last value and the fade begins.
 */
using UnityEngine;

public class FightingCapacityItem : UIBase
{
    public UILabel fcNumber;

    private int number;
    private float curTime;

    private char[] current;
    private char[] last;
    private int length;

    private bool canfade = true;
    private string preSuffix=string.Empty;

    void Start()
    {
        base.Start();

        number = FightingCapacity.Instance.lastFCNub;
        curTime = Time.time;
        fcNumber.text = number.ToString();
        ParseFC();
    }

    void ParseFC()
    {
        char[] cur = FightingCapacity.Instance.curFCNum.ToString().ToCharArray();
        char[] last = number.ToString().ToCharArray();
        current = new char[cur.Length];
        // last covers only the digits both numbers share, and the extra leading digits of a longer
        // new value go into preSuffix unchanged. For 980 → 1250, preSuffix is "1", current holds
        // "0521" and last holds "089".
        this.last = new char[Mathf.Min(last.Length, cur.Length)];

        length = this.last.Length - 1;

        if (cur.Length > last.Length)
        {
            int val = cur.Length - last.Length;

            for (int i = 0; i < val; i++)
            {
                preSuffix += cur[i].ToString();
            }

        }

        for (int i = 0; i < current.Length; i++)
        {
            current[current.Length - 1 - i] = cur[i];
        }

        for (int i = 0; i < this.last.Length; i++)
        {
           this.last[i] = last[last.Length - 1 - i];
        }
    }

    void ContinueSetLable(int lastLen)
    {
        // Adds one to every digit from lastLen down to the ones digit, wrapping '9' round to '0'.
        // Digits above lastLen stay fixed.
        for (int i = lastLen; i >= 0; i--)
        {

            last[i]+=(char)1;

            int maxDigit = 9;
            int minDigit = 0;

            char[] c1 = maxDigit.ToString().ToCharArray();
            char[] c2 = minDigit.ToString().ToCharArray();
            if (last[i] > c1[0])
            {
                last[i] = c2[0];
            }

            int val = int.Parse(last[i].ToString());

            if (val > 9)
            {
                val = 0;
                char[] val2 = val.ToString().ToCharArray();
                last[i] = val2[0];

            }

        }
    }

    void SetLable()
    {
        if (length >= 0)
        {
            // When the digit at length matches its target, length moves down one place so that
            // digit stops changing; reaching -1 ends the count.
            if (last[length] == current[length])
            {
                if (length == 0)
                {
                    length = -1;
                }
                else
                {
                    if (length > 0) { length--; }
                }
            }
            ContinueSetLable(length);
        }
    }

    void Update()
    {
        if (length < 0 && canfade)
        {
            canfade = false;
            // Saves the new value so the next item starts counting from it.
            FightingCapacity.Instance.lastFCNub = FightingCapacity.Instance.curFCNum;
            FadeOut();
        }


        if (curTime + 0.05 <= Time.time)
        {
            SetLable();

            string str = string.Empty;
            // Digits are stored ones-first, so they are read backwards to form the number.
            for (int i = last.Length - 1; i >= 0; i--)
            {
                char c = last[i];
                str += c;
            }

            fcNumber.text = preSuffix+str.ToString();
            curTime = Time.time;
            
        }
    }

    void FadeOut()
    {
        // Fades to 0.3 alpha over 3 seconds, then closes through onFinished.
        TweenAlpha ta = TweenAlpha.Begin(gameObject, 3.0f, 0.3f);
        ta.onFinished += UIClosed;
    }

    void UIClosed(UITweener ui)
    {
        Close();
    }
}
