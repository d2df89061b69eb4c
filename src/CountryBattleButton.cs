/*
 * Opens either the nation war view or its entry view on click, and swaps the press and unpress
 * objects to show whether the war has started.
 */
using UnityEngine;

/// <summary>
/// HUD button of the nation war; it blinks while the war runs.
/// </summary>
public class CountryBattleButton : ActivityButton
{
    public GameObject press;
    public GameObject unpress;

    void Start()
    {
        base.Start();
        ShowAnimate(CountryBattleManager.Instance.isNationBattleStart);
    }

    void OnButtonClick()
    {
        // While inBattle is set the war view is shown, otherwise the entry view; either one is
        // stored as the menu's current popup.
        if (CountryBattleManager.Instance.inBattle)
        {
            MenuHandler.Instance.curPopUI = CountryBattleManager.Instance.Show(true);
        }
        else
        {
            MenuHandler.Instance.curPopUI = CountryBattleManager.Instance.ShowEnterUI(true);
        }
    }

    public void ShowAnimate(bool bshow)
    {
        // Exactly one of the two objects is active at any time.
        NGUITools.SetActive(press, bshow);
        NGUITools.SetActive(unpress, !bshow);
    }
}
