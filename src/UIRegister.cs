/*
 * Collects a new character's name, career and sex, and raises CreatePlayer with them plus the qq
 * field. Each career handler and each sex handler sets the chosen value and shows only the
 * matching highlight objects, so one career and one sex appear selected. Start fills the name box
 * with the world's nickname. OnSubmit and OnOK both pass the name through UnLegal, which shows its
 * own message box when it rejects a name.
 */
using UnityEngine;

public class UIRegister : UIBase
{
	public GameObject dou;
	public GameObject wei;
	public GameObject ce;
	
	public GameObject douBtn;
	public GameObject weiBtn;
	public GameObject ceBtn;
	
	public GameObject female;
	public GameObject male;
	
	/// <summary>
	/// These defaults match what Awake shows: Berserker, and sex 1 for the male choice.
	/// </summary>
	CareerType career = CareerType.Berserker;
	int sex = 1;
	
	public UILabel lbName;
	public UIInput input;
	public UISprite okBtn;
	/// <summary>
	/// NonSerialized keeps qq out of Unity's saved data, so it is 0 unless code sets it before
	/// OnOK.
	/// </summary>
	[System.NonSerialized]
    public uint qq;    
    public event OnCreatePlayer CreatePlayer = delegate {};
	// Use this for initialization
    void Awake()
    {
		OnDouClick();
		
		NGUITools.SetActive(female,false);
        NGUITools.SetActive(male,true);
		
		
	}
	void Start ()
    {
        base.Start();
        GameObject obj = GameObject.FindGameObjectWithTag("World");
        World ld = obj.GetComponent<World>();
        string name = ld.GetNickName();
        // Bars are removed because UnLegal rejects any name containing '|'. The result is then
        // passed with 10 to input.SubString, and OnOK allows at most 10 characters.
        name = name.Replace("|", string.Empty);
        name = input.SubString(name,10);
        input.text = name;
	}
	
	void OnDouClick()
	{
		career=CareerType.Berserker;
		NGUITools.SetActive(dou,true);
		NGUITools.SetActive(douBtn,true);
		NGUITools.SetActive(wei,false);
		NGUITools.SetActive(weiBtn,false);
		NGUITools.SetActive(ce,false);
		NGUITools.SetActive(ceBtn,false);
	}
	
	void OnWeiClick()
	{
		career=CareerType.Tank;
		NGUITools.SetActive(dou,false);
		NGUITools.SetActive(douBtn,false);
		NGUITools.SetActive(wei,true);
		NGUITools.SetActive(weiBtn,true);
		NGUITools.SetActive(ce,false);
		NGUITools.SetActive(ceBtn,false);
	}
	
	void OnCeClick()
	{
		career=CareerType.Priest;
		NGUITools.SetActive(dou,false);
		NGUITools.SetActive(douBtn,false);
		NGUITools.SetActive(wei,false);
		NGUITools.SetActive(weiBtn,false);
		NGUITools.SetActive(ce,true);
		NGUITools.SetActive(ceBtn,true);
	}

	void OnFemale()
	{
		sex=0;
		NGUITools.SetActive(female,true);
        NGUITools.SetActive(male,false);
	}
	
	void OnMale()
	{
		sex=1;
		NGUITools.SetActive(female,false);
        NGUITools.SetActive(male,true);
	}


    void OnOK()
    {
        string name = lbName.text.Trim();

        if (UnLegal(name))
        {
            return;
        }

        // A name is accepted at 1 to 10 characters after trimming; for example an 11-character
        // name gets the invalid-name message.
        if (name.Length <= 10 && name.Length > 0 && name != string.Empty)
        {
            try
            {
                // The button is grayed before the event is raised so a second click can't fire it.
                // If a handler throws, the catch restores the button and shows an error message
                // about the account number.
                SetOkBtnGray(true);
                CreatePlayer(name, (int)career, sex, qq);
            }
            catch (System.Exception)
            {
                SetOkBtnGray(false);
                MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
                mb.Text = "您输入的QQ号码有误，请输入正确的QQ号码";
            }
        }
        else
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "您输入的名称不合法，请重新输入";
        }
    }

    void OnSubmit(string inStr)
    {
        inStr = inStr.Trim();
        if (UnLegal(inStr))
            lbName.text = string.Empty;
        else
            lbName.text = inStr;
    }

    public void SetOkBtnGray(bool flag)
    {
		okBtn.gameObject.collider.enabled = !flag;
        if (flag)
        {
            SetGrayColor(okBtn);
        }
        else
        {
            okBtn.color = Color.white;
        }
    }

    bool Dirty(string str)
    {
        string[] sw = new string[] { "爸", "妈", "爹", "娘", "爷", "奶", 
        "妹", "日", "艹", "肏", "尻", "靠", "操", "草", 
        "曰", "儿", "孙", "逼", "屄", "傻", "2", "二"
        };
        foreach (string key in sw)
        {
            if (str.Contains(key))
                return true;
        }
        return false;
    }

    bool UnLegal(string str)
    {
        // Names already listed by HeroName are rejected first. After that, a name fails if
        // Dirtyword flags it, if it contains '|', if it hits the local list in Dirty, or if it
        // holds a backslash followed by n as two characters rather than a real line break.
        if (HeroName.IsHero(str))
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "您输入的名称已存在，请重新输入";
            return true;
        }
        else if (Dirtyword.IsDirty(str) || str.IndexOf('|') >= 0
                   || Dirty(str) || str.Contains("\\n"))
        {
            MessageBox mb = MessageBox.Create(MsgBoxBtn.Single);
            mb.Text = "您输入的名称包含敏感字符，请检查后重新输入";
            return true;
        }
        return false;
    }

}
