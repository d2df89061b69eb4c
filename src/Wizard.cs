using UnityEngine;

/// <summary>
/// 巫师系统 用于开发时调试 游戏发布版本将关闭此系统 核心游戏代码中需要判断调试功能是否开启
/// </summary>
public class Wizard : ISystem
{
    public static Wizard Instance
    {
        get; private set;
    }

    /// <summary>
    /// 是否自动打怪
    /// </summary>
    public bool AutoClick
    {
        get; set;
    }

    /// <summary>
    /// 是否自动购买炮塔
    /// </summary>
    public bool AutoTower
    {
        // The setter is private and only DoStart assigns it, so it stays false.
        get; private set;
    }

    /// <summary>
    /// 是否启动命令控制台 正式发布版本绝不启动
    /// </summary>
    public bool OpenConsole
    {
        get; private set;
    }

    /// <summary>
    /// 手动关闭本系统
    /// </summary>
    public void ShutDown()
    {
        // Clearing Instance is how callers see the system as off.
        Instance = null;
    }

    /// <summary>
    /// 启动本系统
    /// </summary>
    public void Start()
    {
        // Instance is set before DoStart, so it is reachable while the flags reset.
        Instance = this;
        DoStart();
    }

    public int RoundCount
    {
        get
        {
            return roundCount;
        }
        set
        {
            // Min means this can only lower the value. It starts at 10, so assigning 10 again
            // never raises a smaller value.
            roundCount = Mathf.Min(value, roundCount);
        }
    }

    int roundCount = 10;

    /// <summary>
    /// 初始化本系统
    /// </summary>
    void DoStart()
    {
        AutoClick = false;
        AutoTower = false;
        OpenConsole = false;
        RoundCount = 10;
    }

    //免伤词条
    public bool godlike = false;

    //免伤
    public void God(HurtData hd, int gridY)
    {

    }
    
    /// <summary>
    /// 决定是否可以战斗
    /// </summary>
    public bool Fight(bool flag)
    {
        // Returns flag unchanged.
        return flag;
    }
}
