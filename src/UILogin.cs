/*
 * Validates the typed account and password before a login, then disables the login button and
 * raises LoginClick with both values. DoClick runs as a coroutine on the Fiber instance, so each
 * failed check can wait for its message box to be dismissed before stopping. OnRember clears the
 * saved login values in PlayerPrefs when the remember box is unchecked, and it raises Rember in
 * either case.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
public class UILogin : UIBase
{
    public enum EnumClick
    {
        Reg = 1,
        Login = 2,
    }
	public UILabel account;
	public UILabel pwd;
	public UICheckbox rember;
	public UIInput accInput;
	public UIInput pwdInput;	
	public GameObject objLogin;
	public UITexture texLogin;

    public event OnLoginClick LoginClick = delegate {};
    public event OnNamePwdChg NameOrPwdChg = delegate {};
    public event OnRember Rember = delegate {};

    void OnLogin()
    {
	    Fiber.Instance.StartCoroutine(DoClick());
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of str with MD5 and returns 32 uppercase hex characters, two per byte
    /// via the X2 format; for example a hash byte of 0x0A appends "0A".
    /// </summary>
    public string Get32BitMd5(string str)
    {
        string value = str;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }

    IEnumerator DoClick()
    {
        RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;

        bool isQQFlag = true;
        try
        {
            // Parse throws for empty, non-numeric, negative or too large text, and the catch turns
            // any of these into a failed check. Only values above 10000 pass, so "10000" itself is
            // rejected.
            uint qq = System.UInt32.Parse(account.text);
            isQQFlag = qq > 10000 ? true : false;
        }
        catch (System.Exception)
        {
            isQQFlag = false;
        }
        if (isQQFlag == false)
        {
            MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
            msgBox.Text = account.text + "不是正确的QQ号，请使用正确的QQ号登录";
            yield return Fiber.Instance.StartCoroutine(msgBox.DoModel());
            yield break;
        }



        // The pattern checks only the length, 6 to 15 characters of any kind.
        Regex reg = new Regex("^.{6,15}$", options);
        if (!reg.IsMatch(pwd.text))
        {
            MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
            msgBox.Text = "密码应由不小于6位不大于15位的字母数字下划线特殊符号组成";
            yield return Fiber.Instance.StartCoroutine(msgBox.DoModel());
            yield break;
        }
        // Nothing in this class turns the button back on after this call. The third argument is
        // true when the password input field is empty.
        SetLoginBtnActive(false);
        LoginClick.Invoke(account.text, pwd.text,pwdInput.text==string.Empty );
    }

    public void SetLoginBtnActive(bool flag)
    {
        objLogin.collider.enabled = flag;
        texLogin.shader = flag ? Shader.Find("Unlit/Transparent Colored") :
            Shader.Find("Unlit/Transparent Gray");
    }

    private void OnSubmit(string str)
    {        
        NameOrPwdChg();
    }

    private void OnRember()
    {
        if (!rember.isChecked)
        {
            PlayerPrefs.SetInt("Account", 0);
            PlayerPrefs.SetInt("AutoLogin", 0);
            PlayerPrefs.SetInt("Uin", 0);
            PlayerPrefs.SetString("Password",string.Empty);
            PlayerPrefs.Save();
        }
        Rember(rember.isChecked);
    }
}
