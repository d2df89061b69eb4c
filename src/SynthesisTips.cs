/*
 * Fragment tip with a synthesize action and a decompose action, shown as button groups 5 and 6.
 * The quantity in lbnum is stepped between 1 and itemNum by OnAddNum and OnReduceNum. Each action
 * parses the quantity, validates it against the fragment, disables its own button and calls
 * ItemManager.Instance.UseFragment with the same 5 or 6 and the count.
 */
using UnityEngine;

public class SynthesisTips : ItemTips {

    public GameObject synpress;
    public GameObject synUnpress;
    public BoxCollider synBoxCollide;

    public GameObject dcompress;
    public GameObject dcomUnpress;
    public BoxCollider dcomBoxCollider;
    
    public UILabel lbnum;
    public GameObject selectobj;

    public int itemNum ;

    public override void InitUI(bool use)
    {
        base.InitUI(use);
        NGUITools.SetActive(selectobj, true);
        SetButtonVisible(5, true);
        SetButtonVisible(6, true);
    }
    /// <summary>
    /// 碎片合成
    /// </summary>
    public void OnSynthesis()
    {
        //碎片信息
        FragmentItemWrap f = (FragmentItemWrap)item;
        // Validated in order: within 1 to the fragment count, below level 20, at least 5, and a
        // multiple of 5. E.g. 12 fails only the last check, while 10 passes.
        int num = int.Parse(lbnum.text);
        int lv = f.lv;

        if (num <= 0 || num > f.num)
        {
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "输入碎片数量不正确";
            return;
        }
        
        if (lv == 20)
        {
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "碎片已经达到最高等级！";
            return;
        }
        if (num < 5)
        {//合成碎片数量不足
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "合成至少需要" + 5 + "个碎片！";
            return;  
        }
        if (num % 5 != 0)
        {
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "输入数量须为" + 5 + "的倍数";
            return;
        }

        // Disabled before the request is sent; InitUI or another SetButtonVisible(5, true) call
        // shows it again.
        SetButtonVisible(5, false);
        
        ItemManager.Instance.UseFragment(item.uId, 5, num);
    }

    public void OnDecompose()
    {
        //碎片信息
        FragmentItemWrap f = (FragmentItemWrap)item;

        //碎片等级
        int lv = f.lv;
        // Level-1 fragments are refused before the count is read, and an empty stack closes the
        // tip.
        if (lv == 1)
        {//一级碎片不能分解
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "1级碎片不能分解！";
            return;
        }

        //碎片已经完全分解了
        if (item.num == 0)
        {
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "碎片已经分解完！";
            Close();
            return;
        }

        //碎片数量
        int num = int.Parse(lbnum.text);
        // The count must be positive and must not exceed itemNum or the fragments held.
        if (num > itemNum || num <= 0 || num > f.num)
        {
            MessageBox mbox = MessageBox.Create(MsgBoxBtn.Single);
            mbox.Text = "输入碎片数量不正确";
            return;
        }
        
        SetButtonVisible(6, false);

        ItemManager.Instance.UseFragment(item.uId, 6, num);
    }

    /// <summary>
    /// The upper bound is itemNum; OnReduceNum keeps a lower bound of 1.
    /// </summary>
    void OnAddNum()
    {
        int num = int.Parse(lbnum.text);
        if (num < itemNum)
        {
            num++;
            lbnum.text = num.ToString();
        }
    }


    void OnReduceNum()
    {
        int num = int.Parse(lbnum.text);
        if (num > 1)
        {
            num--;
            lbnum.text = num.ToString();
        }
    }

    /// <summary>
    /// Type 5 is synthesize and 6 is decompose; any other value is ignored. Showing the pressed
    /// object hides the unpressed one, and the collider is toggled to match.
    /// </summary>
    public void SetButtonVisible(int type, bool bshow)
    {
        if (type == 5)
        {
            NGUITools.SetActive(synpress, bshow);
            NGUITools.SetActive(synUnpress, !bshow);
            synBoxCollide.collider.enabled = bshow;
        }
        else if (type == 6)
        {
            NGUITools.SetActive(dcompress, bshow);
            NGUITools.SetActive(dcomUnpress, !bshow);
            dcomBoxCollider.collider.enabled = bshow;
        }
        
    }

    public void OnCancel()
    {
        Cancel();
    }

    public void OnSold()
    {
        Sold(1);
    }
}
