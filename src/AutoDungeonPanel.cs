/*
 * Dungeon sweep overlay: animates a cycle of one, two and three dots, shows the dungeon level in
 * its title, switches between pause and reward buttons, and passes button clicks to its events.
 */
using System;

public class AutoDungeonPanel : UIBase
{
    public UnityEngine.GameObject rewardBtn;
    public UnityEngine.GameObject pauseBtn;
    public UnityEngine.GameObject point1;
    public UnityEngine.GameObject point2;
    public UnityEngine.GameObject point3;
    public UILabel titleLbl;
    public UILabel timeLbl;
    private float pointTime;
    
    //autoButtonEvent
    public event Action PauseBtnClicked = () => {};
    /// <summary>
    /// Both events start with empty handlers, so raising them never needs a null check.
    /// </summary>
    public event Action RewardBtnClicked = () => {};
    
    private int index = 1;

    void Start() {
        base.Start ();
        pointTime = UnityEngine.Time.time;
    }
    void Update() {
        pointTime += UnityEngine.Time.deltaTime;
        // About every 0.3 seconds index moves through 1, 2, 3 and back to 1; point1 is never
        // toggled, so at least one dot always shows.
        if (pointTime > 0.3){
            if (index > 3){
                index = 1;        
            }
            SetPointNum();
            index++;
            pointTime = 0;
        }
    }

    void  SetPointNum() {
        if(index == 1){
            NGUITools.SetActive(point2, false);
            NGUITools.SetActive(point3, false);
        }        
        if(index == 2){
            NGUITools.SetActive(point2, true);
            NGUITools.SetActive(point3, false);
        }
        if(index == 3){
            NGUITools.SetActive(point2, true);
            NGUITools.SetActive(point3, true);
        }
    }
    
    public void InitTitle(int id) {
        // Title level is 30 plus ten per id: id 2 gives 50.
        int title = 30 + id * 10;
        titleLbl.text = title + "级副本扫荡中";
    }

    public void SetAutoStatus(bool finishAuto) {
        // Exactly one of the reward and pause buttons is shown at a time.
        NGUITools.SetActive(rewardBtn, finishAuto);
        NGUITools.SetActive(pauseBtn, !finishAuto);
    }
    //autoButtonEvent
    void OnPauseBtnClick() {
        PauseBtnClicked ();    
    }
    
    void OnRewardBtnClick() {
        RewardBtnClicked ();   
    }    
}
