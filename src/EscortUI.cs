using UnityEngine;

/// <summary>
/// Escort window with two tabs: the escort (esUI) and the robbery (robUI).
/// </summary>
public class EscortUI : UIBase
{
    public Escort esUI;
    public Robbery robUI;
    public GameObject[] tabPress;

    /// <summary>
    /// Which tab SetTab shows: true the escort, false the robbery.
    /// </summary>
    public bool isEscort = true;

    public void SetTab()
    {
        NGUITools.SetActive(esUI.gameObject, isEscort);
        NGUITools.SetActive(robUI.gameObject, !isEscort);
        if (tabPress != null && tabPress.Length >= 2)
        {
            NGUITools.SetActive(tabPress[0], isEscort);
            NGUITools.SetActive(tabPress[1], !isEscort);
        }
    }

    void OnEscortTab()
    {
        isEscort = true;
        SetTab();
    }

    void OnRobberyTab()
    {
        isEscort = false;
        SetTab();
        robUI.InitBase();
    }

    void OnClose()
    {
        Close();
    }
}
