/*
 * Drop payloads: Drop_Resp, built with id 110005 and no svr assignment, holds two coin arrays,
 * experience, item and equipment drops, and DropActorPrac id/prac pairs; EquipDrop is a separate
 * equipment record.
 */
using System;using MsgPack;

public class EquipDrop
{
	public int uId;
    public int goodId;
    public AdProperty[] extras;
	public int[] stones;
    public int hole;
    public int strongLevel;
    public bool isBind;
    public int[] chips;
	
	public EquipDrop()
	{
		
	}
}

public class DropActorPrac
{
    public int id;
    public int prac;

    public DropActorPrac()
    {
    }
}

public class Drop_Resp : CmdResponse
{
	public int[] 	coin_type;
	public int[] 	coin_num;
    public int 		exp;
	public ItemDrop[] itemRsp;
	public EquiptItem_Resp[] equipRsp;
    public DropActorPrac[] pracs;

	public Drop_Resp():base(110005){}
}
