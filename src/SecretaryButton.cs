using UnityEngine;

/// <summary>
/// 小秘书按钮
/// </summary>
public class SecretaryButton : ActivityButton
{

    //旋转框
    public GameObject rotateFrame;

    private float curTime;
    
    // Use this for initialization
    void Start()
    {
        base.Start();

        curTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        // Rotates 10 degrees every 0.05 s of real time, so the speed does not depend on the frame
        // rate or the time scale.
        if (Time.realtimeSinceStartup - curTime > 0.05)
        {
            Vector3 v = new Vector3(0, 0, -10);
            rotateFrame.transform.Rotate(v);
            curTime = Time.realtimeSinceStartup;

        }

    }

    private void OnBtnClick()
    {
        MenuHandler.Instance.curPopUI = (FuncUI)ActivityManager.Instance.Show(true);
    }
}
