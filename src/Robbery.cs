/*
 * Runs the robbery screen's carts: it shuffles the preys, spawns one cart at a time on one of
 * three roads, and hands each cart to its PlayMaker state machine to drive toward that road's
 * target. Each cart's Fight event comes back here, where the send state and hunt cooldown are
 * checked before RobberyFight is raised with the uin. ClearCar destroys all carts and starts over,
 * and CreateCar decides whether the next step spawns a new cart or sends the current one back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 劫持界面
/// </summary>
public class Robbery : MonoBehaviour
{

    /// <summary>
    /// 发起开始战斗的协议
    /// </summary>
    public System.Action<int> RobberyFight;

    /// <summary>
    /// 生成车的三个位置
    /// </summary>
    public GameObject[] roads;

    /// <summary>
    /// 三个固定的目标点
    /// </summary>
    public GameObject[] targets;



    /// <summary>
    /// 车的数组
    /// </summary>
    public List<GameObject> carList = new List<GameObject>();

    /// <summary>
    /// 当前的目标车
    /// </summary>
    public GameObject carObj;

    /// <summary>
    /// 车子当前位置
    /// </summary>
    public Vector3 v3 = new Vector3(-420, 0, -5);

    /// <summary>
    /// State machine of the most recently spawned cart, also read by CreateCar.
    /// </summary>
    public PlayMakerFSM fsmCar;

    public UILabel lblCount;

    public UILabel lblTime;
    /// <summary>
    /// Road of the previous cart; -1 lets the first cart take any road.
    /// </summary>
    private int parent = -1;


    // shuffle to get a win car in different index
    private HunterInfo[] preys;

    /// <summary>
    /// Next prey to put on a cart; it wraps to 0 after the last one.
    /// </summary>
    private int index;

    public void InitBase()
    {
        if (preys == null)
        {
            // Keeps the array reference from EscortTempData, so Sort reorders that shared array in
            // place.
            preys = EscortTempData.Instance.preys;
        }
        ClearCar();
    }

    /// <summary>
    /// 初始化界面信息
    /// </summary>
    public void ClearCar()
    {
        foreach (GameObject obj in carList)
        {
            Destroy(obj);
        }
        index = 0;
        carList.Clear();
        Sort();
        InitCar();
    }

    private void Sort()
    {
        if (preys == null)
            return;
        for (int i = 0; i < preys.Length; i++)
        {
            // Swaps each slot with a random slot; the check skips swapping an entry with itself.
            int k = Random.Range(0, preys.Length);
            if (preys[i] != preys[k])
            {
                var t = preys[i];
                preys[i] = preys[k];
                preys[k] = t;
            }
        }

        // In godlike mode these pairwise swaps leave the preys ordered with higher levels first.
        if (Wizard.Instance.godlike)
        {
            HunterInfo h = null;
            for (int i = 0; i < preys.Length; i++)
            {
                for (int j = 0; j < preys.Length; j++)
                {
                    if (preys[i].level > preys[j].level)
                    {
                        h = preys[i];
                        preys[i] = preys[j];
                        preys[j] = h;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 生产马车
    /// </summary>
    void InitCar()
    {
        if (preys == null || preys.Length == 0) return;

        if (preys.Length == index)
        {
            index = 0;
        }

        int road = Random.Range(0, 3);


        // A repeated road is replaced by one of the other two at random: with parent 1, values
        // become {0, 2}.
        if (parent == road)
        {
            int[] values = new int[] { -1, -1 };

            for (int i = 0;i < 3;i ++)
            {
                if (i != road)
                {
                    if (values[0] < 0)
                    {
                        values[0] = i;
                    }
                    else
                    {
                        values[1] = i;
                        
                    }
                }
            }
            road = Random.Range(0, 2);
            road = values[road];
        }




        parent = road;

        GameObject car = CreateCarByRoad(roads[road]);
        fsmCar = car.GetComponent<PlayMakerFSM>();
        fsmCar.SendEvent("Go");
        //车子添加回打事件
        RobberyCar robberyCar = car.GetComponent<RobberyCar>();
        robberyCar.Fight += new System.Action<int>(Fight);
        robberyCar.endpos = 700;
        robberyCar.prey = preys[index];

        HeroQuality qualit = ActorManager.Instance.CalcQuality(preys[index].poten);

        // The label shows combat power, level, and the name colored by the quality computed from
        // poten.
        robberyCar.actor.text = string.Format("战力：{0}\n[00ff00]Lv.{1}[-] {2}{3}[-]", preys[index].fc, preys[index].level, QualityColor.colors[(int)qualit], preys[index].name);
        // The FSM reads the road's target, this object and the start x from these variables.
        fsmCar.Fsm.GetFsmGameObject("target").Value = targets[road];
        fsmCar.Fsm.GetFsmGameObject("gameObj").Value = this.gameObject;
        fsmCar.Fsm.GetFsmFloat("start").Value = car.transform.localPosition.x;

        index++;
        carList.Add(car);
    }

    /// <summary>
    /// 下一批马车
    /// </summary>
    private void CreateCar()
    {
        int i = UnityEngine.Random.Range(0, 2);
        // Past a toler of 240 a new cart always comes; otherwise it is a coin flip between a new
        // cart and sending the current one back with toler raised by 120.
        if (fsmCar.Fsm.GetFsmFloat("toler").Value > 240)
        {
            InitCar();
            return;
        }

        if (i == 1)
            InitCar();
        else
        {
            fsmCar.Fsm.GetFsmFloat("toler").Value += 120;
            fsmCar.SendEvent("GoBack");
        }
    }

    /// <summary>
    /// 根据路线生成车
    /// </summary>
    GameObject CreateCarByRoad(GameObject road)
    {
        GameObject Obj = Instantiate(carObj) as GameObject;
        UnGfx.Attach(road.transform, Obj.transform);
        Obj.transform.localPosition = v3;

        return Obj;
    }

    //发起战斗
    void Fight(int uin)
    {
        //如果当前为发送状态则不会打车
        if (EscortTempData.Instance.sendState)
            return;
        // The hunt is allowed once huntcd has passed since robFirstTime on the server clock;
        // otherwise a cooldown message is shown.
        if ((FrameWork.Instance.ServerTime - EscortTempData.Instance.robFirstTime) >= EscortTempData.Instance.huntcd)
        {
            Debugger.Log("current coin is {0}", ActorManager.Instance.Coin);
            RobberyFight(uin);
        }
        else
        {
            Debugger.Log("huntcd is {0},left time is {1}", EscortTempData.Instance.huntcd, FrameWork.Instance.ServerTime - EscortTempData.Instance.robFirstTime);
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "劫镖还处于冷却中";
        }
    }
    #region 界面显示相关

    public void SetInitView(string leftCount,string leftTime)
    {
        lblCount.text = leftCount;
        lblTime.text = leftTime;
    }
    #endregion
}
