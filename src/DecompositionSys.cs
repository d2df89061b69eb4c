/// <summary>
/// Handles equipment decomposition. The ShowDecomposition UI command opens the window, whose
/// decompose event calls ReqDecom, and RspDecom applies the server's answer. ReqDecom records the
/// sent uids in EquipmentData and raises the waitDec flag. RspDecom clears the flag and, on
/// success, removes those uids from the item data and passes the result to the open window.
/// </summary>
public class DecompositionSys : ISystem
{	
    public DecompositionItem decompositionUI;

	public DecompositionSys()
	{
		instance = this ;
	}

	/// <summary>
	/// Set by the constructor and cleared by ShutDown.
	/// </summary>
	private static DecompositionSys instance = null;
	public static DecompositionSys Instance
	{
		get { return instance; }
		private set { instance = value; }
	}

	public void Start ()
	{
		
		SocketClient.Instance.AddListener(new Decom_Resp(), new MsgDelegate (RspDecom));
	}
	
	[UICommandHandlerAttribute("ShowDecomposition")]
	UIBase Show(bool flag)
    {
        if (!flag && decompositionUI != null)
        {
			decompositionUI.Close();
			decompositionUI = null;
            return null;
        }
        
        if (decompositionUI == null && flag)
        {
            decompositionUI = UIBase.CreateUI<DecompositionItem>("Prefabs/UI/DecompositionUI");
			
			decompositionUI.OnUIClosed += OnUIClosed;
			decompositionUI.OnDecon += ReqDecom; 
        }
        return decompositionUI;
    }

	public void ShutDown ()
	{
	 	instance = null;
	}

	void OnUIClosed(UIBase ui)
	{
		decompositionUI = null;
	}

    public void RspDecom(object msg )
    {
        // The wait flag is cleared before the errno check, so a failed answer also allows the next
        // request.
        EquipTempData.TempData.waitDec = false;
        Decom_Resp resp = msg as Decom_Resp;
        if (resp.errno == 0)
        {
		  	// Removes the uids recorded by the latest ReqDecom, not uids taken from the response.
		  	foreach(int uid in EquipmentData.Data.decomUids)
        	{
            	EquipmentData.Data.itemData.RemoveItem(uid);
        	}
        	if (decompositionUI != null)
        	{
            	decompositionUI.RspDecomEvent(resp.uid, resp.stonenum);
        	}
        }
        else
        {
            ErrorTips.Instance.ShowErrorInfo(resp.errno);
        }
    }

    public void ReqDecom(int[] uidlist, System.Collections.Generic.List<int> gilist)
    {
	   	// Only one decomposition may be pending; calls made while waiting are dropped without
	   	// notice.
	   	if (EquipTempData.TempData.waitDec )
        	return ;
        EquipTempData.TempData.waitDec = true;
        Decom_Req req = new Decom_Req();
        req.uidlist = uidlist; 
		
		EquipmentData.Data.decomUids = uidlist;

        SocketClient.Instance.Write(req);
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("decom equip: [uid:goodsid] is : ");
        // The log pairs entries by index; for example, uids [7, 9] with goods ids [3, 4] log as
        // [7:3] [9:4].
        for (int i=0; i < gilist.Count; i++ )
        {
            sb.Append(string.Format(" [{0}:{1}] ",uidlist[i], gilist[i]));
        }
        Debugger.Log(sb.ToString());


    }

    private FunctionCommonItemWrap GetStrenthStone(int uid, int count)
    {
        FunctionCommonItemWrap wrap = new FunctionCommonItemWrap();
        Goods good = null;
        // Takes the first goods entry with baseType 1 and cType 1 in table order, then wraps it
        // with the given uid and count as a green strength item.
        foreach (System.Collections.Generic.KeyValuePair<int,Goods> g in EquipmentData.Data.goodsTable)
        {
            if (g.Value.baseType == 1 && g.Value.cType == 1)
            {
                good = g.Value;
                break;
            }
        }

        wrap.uId = uid;
        wrap.description = good.des;
        wrap.goodId = good.id;
        wrap.icon = good.icon;
        wrap.name = good.name;
        wrap.nType = FunctionType.Strength;
        wrap.num = count;
        wrap.quality = QualityItem.Green;

        return wrap;
    }
}
