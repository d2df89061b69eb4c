/*
 * The arena activity button opens the arena entry UI and shows its pressed visual while the arena
 * is running.
 */
using UnityEngine;

public class ArenaButton : ActivityButton {

    public GameObject press;
    public GameObject unpress;


    void Start () {
        base.Start();
        // The initial look comes from whether the arena has started.
        ShowAnimate(ArenaManager.Instance.isArenaStart);
    }


    void OnButtonClick() {
        ArenaManager.Instance.ShowArenaEnterUI(true);
    }

    //arena enter button play animation
    public void ShowAnimate(bool bshow) {
        NGUITools.SetActive(press, bshow);
        NGUITools.SetActive(unpress, !bshow);
    }

}
