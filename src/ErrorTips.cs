/*
 * Looks up error texts by id from a config table and shows them in a single-button message box.
 * Start loads the table, and until then errorInfos is empty, so every lookup falls back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ErrorTips : ISystem
{
    public Dictionary<int, ErrorInfo> errorInfos = new Dictionary<int, ErrorInfo>();
  
    public ErrorTips()
    {
        Instance = this;
    }
    public static ErrorTips Instance
    {
        get;
        private set;
    }

    public void Start()
    {
        errorInfos = TableMgr.Instance.GetConfig<ErrorInfo>();
    }

    public void ShutDown()
    {
        Instance = null;
    }

	/// <summary>
	/// Unknown ids return a fallback text with the id appended.
	/// </summary>
	public string GetInfo(int id)
    {
        ErrorInfo error = null;
        if(errorInfos.TryGetValue(id,out error))
        {
            return error.info;
        }
        return "系统错误: " + id;
    }

    /// <summary>
    /// The box is created before the lookup, so every call shows one, whether or not the id is
    /// known. Ids above 8000 show a fixed text and log a warning instead of a plain log.
    /// </summary>
    public void ShowErrorInfo(int id)
    {
        ErrorInfo error = null;
        MessageBox msgBox = MessageBox.Create(MsgBoxBtn.Single);
        if (errorInfos.TryGetValue(id, out error))
        {
            string info = string.Format("error number:{0} {1}", id, error.info);
            //服务器用于表明系统繁忙
            if (id > 8000)
            {
                msgBox.Text = "系统繁忙...";
                Debugger.LogWarning(info);
            }
            else
            {
                msgBox.Text = error.info;
                Debugger.Log(info);
            }
        }
        else
        {
            Debugger.LogError( "error number is:{0}", id);
			msgBox.Text = string.Format("未知的系统错误，错误码:{0}" , id);
        }
    }
}
