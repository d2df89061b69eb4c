/*
 * Types an NPC guide line into the talk label, one character about every 0.05 seconds. ResetLabel
 * starts a new line by clearing the buffer and the index. Update appends the next character of
 * talkString and stops adding once the whole string is shown.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GuideNpcTip : UIBase {
    public UILabel talk;
    public GameObject nextObject;
    public UIButtonMessage nextButton;
    private float curTime = 0;
    public string talkString;
    int charIndex = 0;

    StringBuilder tempText = new StringBuilder();

    void Start() {
        base.Start();
        NGUITools.SetActive(nextObject, false);
        curTime = Time.time;
    }

    public void ResetLabel(string dlg) {
        charIndex = 0;
        tempText.Remove(0, tempText.Length);
        talkString = dlg;
    }

    void Update() {
        // Example: a 20-character line is fully shown after about one second. At most one
        // character is added per frame, so a low frame rate stretches that time.
        if (curTime + 0.05 <= Time.time)
        {
            if (charIndex <= (talkString.Length - 1))
            {
                tempText.Append(talkString[charIndex]);
                talk.text = tempText.ToString();
                charIndex ++;
            }
            curTime = Time.time;
        }
    }
}
