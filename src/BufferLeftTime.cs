/*
 * Shows a remaining-time label whose value is read once at Start from OnGetTime and formatted by
 * UnixTime.ConvertoStringTime.
 */
using UnityEngine;

public class BufferLeftTime : UIBase 
{
    public UILabel lblTime;

    public delegate int OnGetTimeHandler();

    /// <summary>
    /// Must be assigned before Start runs, since Start invokes it without a check.
    /// </summary>
    public OnGetTimeHandler OnGetTime;

    void Start()
    {
        base.Start();
        SetTime(UnixTime.ConvertoStringTime(OnGetTime()));
    }

    public void SetTime(string time)
    {
        lblTime.text = time;
    }

    public void SetTimeChange()
    {
       
    }
}
