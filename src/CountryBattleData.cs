using System.Collections.Generic;
/// <summary>
/// 国战数据类
/// </summary>
public class CountryBattleData 
{
    /// <summary>
    /// 购买战斗上限需要的金币值
    /// </summary>
    public const int consumeGold = 10;

    /// <summary>
    /// 对战布阵数据
    /// </summary>
    public Fighter[] fighters;
   
    /// <summary>
    /// 是否结束国战界面
    /// </summary>
    public bool endPage;
    /// <summary>
    /// 是否开始国战
    /// </summary>
    public bool bStart;
    /// <summary>
    /// 是否开始倒计时
    /// </summary>
    public bool countdown;
    /// <summary>
    /// 自动对战默认开启
    /// </summary>
    public bool ischecked;
    /// <summary>
    /// 自动对战
    /// </summary>
    public bool isAtuoChecked;
    /// <summary>
    /// 是否自动对战
    /// </summary>
    public bool isAutoBattle;
    /// <summary>
    /// 是否能参与同国玩家对战 false能对战 true只能杀其他国玩家
    /// </summary>
    public bool isPayAutoNation;
    public int countTime = 3600;
    /// <summary>
    /// 国战积分魏
    /// </summary>
    public int weiScore;
    /// <summary>
    /// These are the counterparts of weiScore for the other two nations.
    /// </summary>
    public int shuScore;
    public int wuScore;
    /// <summary>
    /// 总杀戮数
    /// </summary>
    public int killNum;
    /// <summary>
    /// 生命点
    /// </summary>
    public int heath;
    /// <summary>
    /// 杀戮者国家
    /// </summary>
    public int killerNation;
    /// <summary>
    /// 杀戮积分
    /// </summary>
    public int score;
    /// <summary>
    /// 奖励n劫者
    /// </summary>
    public string killer;
    
    /// <summary>
    /// Every new instance starts with this set to true.
    /// </summary>
    public bool canCollect = true;
    /// <summary>
    /// 对战数据
    /// </summary>
    public PKData pkData;

    /// <summary>
    /// 战斗播报CharInfo
    /// </summary>
    public List<string> liststr = new List<string>() ;


    public CountryBattleData() 
    {
        // Created here so that AddCombatData and ClearCombatData can use pkData at once. pkData is
        // a public field, so setting it to null breaks both methods.
        pkData = new PKData();
    }
 

    /// <summary>
    /// 添加战斗播报PK信息
    /// </summary>
    public void AddCombatData(NationCombatData data)
    {
        // Entries are appended in call order, and nothing here limits how long the list gets.
        pkData.comList.Add(data);
    }

    /// <summary>
    /// 清空战斗播报PK信息
    /// </summary>
    public void ClearCombatData()
    {
        pkData.comList.Clear();
    }
}
