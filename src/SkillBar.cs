/*
 * Skill row widgets and data; OnSpawned registers every child widget with the nearest parent
 * UIPanel, and SetInitBack hides the press highlight by zeroing its alpha.
 */
using UnityEngine;

public class SkillBar : MonoBehaviour
{
    public UITexture txtIcon;
    public UILabel lblDes;
    public UILabel lblName;
    public UIButtonIntProxy btnBar;
    public UISlicedSprite press;
    public GameObject objSkillBar;
    public SkillInfo info;

    void OnSpawned()
    {
        UIPanel parent = NGUITools.FindInParents<UIPanel>(gameObject);
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();

        foreach (UIWidget w in widgets)
        {
            parent.AddWidget(w);
        }
    }
    public void SetInitBack()
    {
        press.alpha = 0f;
    }
}
