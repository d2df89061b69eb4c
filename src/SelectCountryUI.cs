/*
 * Country selection window that keeps one of three country items active and, on enter, requests
 * that nation and closes.
 */
using UnityEngine;

public class SelectCountryUI : UIBase
{
    public GameObject[] countryItem;
    private int curId = 0;
    // Use this for initialization
    void Start()
    {
        base.Start();
        InitUI();
    }

    void InitUI()
    {
        SetNationState(0, true);
        SetNationState(1, false);
        SetNationState(2, false);
        curId = 0;
    }

    void OnEnter()
    {
        // Nation ids are the zero-based index plus one.
        CountryBattleManager.Instance.ReqEnterNation(curId + 1);
        Close();
    }

    void OnSelect(int id)
    {
        if (id == curId)
        {
            return;
        }
        SetNationState(id, true);
        SetNationState(curId, false);
        curId = id;
    }
    /// <summary>
    /// 设置每个界面状态
    /// </summary>
    /// <param name="id"></param>
    /// <param name="bPress"></param>
    void SetNationState(int id, bool bPress)
    {
        NGUITools.SetActive(countryItem[id], bPress);
    }
}
