/*
 * Plain shared state for the escort feature, read and written through the static Instance.
 */
using UnityEngine;

public class EscortTempData
{
    public int guardleft = 0;//劫道次数
    public int guardcd = 0;
    public bool inguard = false;
    public int guardtype = 0;

    public int curplot = 0;

    public bool havehunter = false;
    public int leftcoin = 0;
    public HunterInfo enemy;

    public int huntleft = 0;//捉拿
    public int huntcd = 0;

    public HunterInfo[] preys;
    public bool end;

    public int percent = 0;

    public long firstTime = 0;
    public long robFirstTime = 0;

    public bool sendState;
    public bool start = false;

    private static EscortTempData instance;
    /// <summary>
    /// Each new object becomes the shared Instance and replaces the previous one; the public setter
    /// also lets callers swap or clear it.
    /// </summary>
    public EscortTempData()
    {
        instance = this;
    }

    public static EscortTempData Instance
    {
        get { return instance; }
        set { instance = value; }
    }
    
}
