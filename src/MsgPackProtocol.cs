/*
 * Frames MessagePack messages in a ring buffer. Each frame is a two-byte big-endian length, which
 * counts those two bytes, followed by the packed body. Field names pass through Codec's tables:
 * they are turned into codes when packing and back into names when unpacking. On the read side,
 * UnPackHeader reads the length, IsRecvCompletion waits for the whole frame, and UnPack decodes
 * and dispatches it. msgLength carries the pending frame's size between these calls.
 */
using System.Collections.Generic;
using System.Net;
using MsgPack;
using System;

public class MsgPackProtocol: IProtocol
{
	public delegate string AbrMapping(Type t, string str);

	ushort msgLength = 0;
	RingBuffer buffer;
	ISocketDispatch listener;
	ObjectPacker packer = new ObjectPacker();
	CVar beLog;

	public MsgPackProtocol(RingBuffer buffer)
	{
		this.buffer = buffer;
		packer.Decode = DeCodeAbrMsg;
		packer.Encode = EnCodeAbrMsg;
		beLog = CVar.GetSafeCvar("logPrtcl", false);
	}

	string DeCodeAbrMsg(Type t, string str)
	{
		Dictionary<string, string> map = null;
		Codec.unabrMap.TryGetValue(t, out map);

		if (map != null)
		{
			string newVal = null;
			map.TryGetValue(str, out newVal);
			// A code missing from the table is passed through unchanged.
			return newVal == null ? str : newVal;
		}
		
		Debugger.LogError("{0} does not set abr in Codec.unabrMap", t.FullName);

		return str;
	}

	string EnCodeAbrMsg(Type t, string str)
	{
		Dictionary<string, string> map = null;
		Codec.abrMap.TryGetValue(t, out map);

		if (map != null)
		{
			// Unlike decoding, a name missing from the table is not passed through; the indexer
			// throws.
			return map[str];		
		}
		
		Debugger.LogError("{0} does not set abr in Codec.abrMap", t.FullName);

		return str;
	}

	public void SetMsgListener(ISocketDispatch listener)
	{
		this.listener = listener;
	}

	public int Pack(object obj)
	{
		CmdRequest request = obj as CmdRequest;
		if (request == null)
		{
			Debugger.LogError("msg must inherit from CmdRequest");
			return 0;
		}

		byte[] msgBuffer = null;
		try
		{
			msgBuffer = packer.Pack(obj);
		}
		catch(System.Exception e)
		{
			Debugger.LogError("Pack msg exception:" + e.Message);
			return 0;
		}
		
		if (msgBuffer == null || msgBuffer.Length == 0)
		{
			Debugger.Log("MsgSent error: msg pack failed");
			return 0;
		}

		// For example, a 30-byte body gives length 32, written as the bytes 0x00 0x20. The method
		// returns 0 on any failure.
		short packLength = (short)(msgBuffer.Length + 2);
		byte[] msgLengthBuffer = BitConverter.GetBytes(IPAddress.NetworkToHostOrder(packLength));
		buffer.WriteDatas(msgLengthBuffer);
		buffer.WriteDatas(msgBuffer);
		if (beLog.Boolean)
		{
			Debugger.Log(string.Format("send msg: {0} cmd is {1}, seq: {2}, Length {3}",
				obj.GetType(),request.cmd, request.seq, packLength));
		}
		
		return packLength;
	}

	public object UnPack()
	{
		byte[] msgBuffer = null;
		int starIdx = 0;
		
		object ret = null;
		int cmdId = -1;

		buffer.GetSizeDatas(msgLength, ref msgBuffer, ref starIdx);

		// Skips the length header. msgLength counts the header, so the body is msgLength - 2
		// bytes.
		starIdx += 2;

		try
		{
			// The body is unpacked once as CmdResponse just to read cmd, then again as the type
			// registered for that cmd.
			object tmp = packer.Unpack(typeof(CmdResponse), msgBuffer, starIdx, msgLength - 2);
			CmdResponse respObj = tmp as CmdResponse;			
			cmdId =  respObj.cmd;
		
			Type respType = listener.GetProtocolType(cmdId);
			if (respType != null)
			{
				if (beLog.Boolean)
				{
					Debugger.Log(string.Format("recv msg: {0} cmd is {1}, seq: {2} length {3}",
						respType.FullName, cmdId, respObj.seq, msgLength));
				}
				ret = packer.Unpack(respType, msgBuffer, starIdx, msgLength - 2);
				listener.DispatchMsg(cmdId, ret);
			}
			else
			{
				Debugger.LogWarning("msg " + cmdId + " does not have listeners");
			}
		}
		catch(Exception e)
		{
			Debugger.threadStack = e.StackTrace;
			Debugger.LogError("cmd {0} unpack failed: {1}, length is {2}",cmdId,e.Message, msgLength);
			Debugger.threadStack = string.Empty;
		}
		// The frame is consumed and msgLength reset whether or not unpacking succeeded, so a bad
		// frame does not hold up the next one.
		buffer.ReadMove(msgLength);
		msgLength = 0;
		return ret;
	}

	public int UnPackHeader()
	{
		if( msgLength > 0 )
		{
			return msgLength;
		}

		byte[] msgLengthBuffer = null;
		int len1 = 0;

		// Peeks at the two length bytes without moving the read index; they are removed together
		// with the frame in UnPack.
		if(buffer.GetSizeDatas(2, ref msgLengthBuffer, ref len1))
		{
			msgLength = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(msgLengthBuffer, len1));
			// A length under 2 cannot cover its own header, so all buffered bytes are dropped.
			if (msgLength < 2)
			{
				Debugger.LogError("invalid msg length {0}", msgLength);
				DiscardPending();
				msgLength = 0;
			}
		}
		return msgLength;
	}

	public bool IsRecvCompletion()
	{
		if( msgLength > 0 )
		{
			if (buffer.HasDatas(msgLength))
			{
				return true;
			}
			// A full buffer that still lacks the whole frame can never complete it, so everything
			// pending is dropped.
			if (buffer.IsFull())
			{
				Debugger.LogError("msg length {0} exceeds ring buffer", msgLength);
				DiscardPending();
				msgLength = 0;
			}
		}
		return false;
	}

	private void DiscardPending()
	{
		byte[] data = null;
		int count = 0;
		int idx = 0;
		// Each pass consumes one contiguous run, so a wrapped region takes two passes.
		while (buffer.GetDatas(ref count, ref data, ref idx))
		{
			buffer.ReadMove(count);
		}
	}
}
