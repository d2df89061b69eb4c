using System;

/// <summary>
/// Routes unpacked messages to listeners by command number and raises the socket state events.
/// </summary>
public interface ISocketDispatch
{
    event Action OnConnectedEvent;
    event Action OnDisConnectedEvent;
    event Action OnConnectFailedEvent;
    event Action OnDisconnectOverEvent;

    void OnConnected();

    void OnDisconnected();

    void OnConnectFailed();

    void OnDisconnectOver();

    void AddListener(object obj, MsgDelegate listener);

    void RemoveListener(int cmd, MsgDelegate listener);

    Type GetProtocolType(int cmd);

    void DispatchMsg(int cmd, object obj);
}
