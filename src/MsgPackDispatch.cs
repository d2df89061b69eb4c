/*
 * Routes decoded messages to listeners by command id and relays socket connection events to
 * subscribers. AddListener records, per command id, both the listeners and the runtime type of the
 * sample request. The protocol layer looks that type up through GetProtocolType to choose what to
 * unpack into, then calls DispatchMsg.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MsgPackDispatch: ISocketDispatch
{
	/// <summary>
	/// Each event starts with an empty handler, so raising it needs no null check. CloseAllEvent
	/// drops all subscribers the same way.
	/// </summary>
	public event Action OnConnectedEvent = ()=> {};
	public event Action OnDisConnectedEvent = ()=> {};
	public event Action OnConnectFailedEvent = ()=> {};
	public event Action OnDisconnectOverEvent = ()=> {};


	Dictionary<int, List<MsgDelegate>> cmd2Listener;
	Dictionary<int, Type> cmd2Type;

	public MsgPackDispatch()
	{
		cmd2Listener = new Dictionary<int, List<MsgDelegate>>();
		cmd2Type = new Dictionary<int, Type>();
	}

	public void OnConnected()
	{
		OnConnectedEvent();
	}

	public void OnDisconnected()
	{
		OnDisConnectedEvent();
	}

	public void OnConnectFailed()
	{
		OnConnectFailedEvent();
	}

	public void OnDisconnectOver()
	{
		OnDisconnectOverEvent();
	}

	public void CloseAllEvent()
	{
		OnConnectedEvent = ()=> {};
		OnDisConnectedEvent = ()=> {};
		OnConnectFailedEvent = ()=> {};
		OnDisconnectOverEvent = ()=> {};
	}

	public void AddListener(object obj, MsgDelegate listener)
	{
		CmdRequest cmd = obj as CmdRequest;
		if (cmd == null)
		{
			Debugger.LogError("Register cmd error");
			return;
		}

		// The type registered last for an id wins.
		cmd2Type[cmd.cmd] = obj.GetType();

		List<MsgDelegate> listeners = null;
		cmd2Listener.TryGetValue(cmd.cmd, out listeners);
		if (listeners == null)
		{
			listeners = new List<MsgDelegate>();
			cmd2Listener.Add(cmd.cmd, listeners);
		}	
		listeners.Add(listener);
	}

	public void RemoveListener(int cmd, MsgDelegate listener)
	{
		List<MsgDelegate> listeners = null;	
		if (cmd2Listener.TryGetValue(cmd, out listeners))
		{
			listeners.Remove(listener);
			// The type mapping goes with the last listener, so later messages for this id are no
			// longer unpacked.
			if (listeners.Count == 0)
			{
				cmd2Listener.Remove(cmd);
				cmd2Type.Remove(cmd);
			}
		}
	}

	public Type GetProtocolType(int cmd)
	{
		Type type = null;
		cmd2Type.TryGetValue(cmd, out type);
		return type;
	}

	public void DispatchMsg(int cmd, object obj)
	{
		if (cmd2Listener.ContainsKey(cmd))
		{
			List<MsgDelegate> listeners = cmd2Listener[cmd];
			// A copy is walked, so a listener may add or remove a listener for the same cmd
			// during dispatch.
			foreach(var vv in listeners.ToArray())
			{
				vv(obj);
			}
		}
	}
}
