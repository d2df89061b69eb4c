/// <summary>
/// Packs outgoing messages into the send buffer and unpacks incoming ones from the receive buffer.
/// </summary>
public interface IProtocol
{
    /// <summary>
    /// Writes one message into the buffer and returns the number of bytes written.
    /// </summary>
    int Pack(object obj);

    /// <summary>
    /// Reads the header of the next message and returns its body length.
    /// </summary>
    int UnPackHeader();

    /// <summary>
    /// True when the whole message announced by the last header is in the buffer.
    /// </summary>
    bool IsRecvCompletion();

    /// <summary>
    /// Unpacks the next message and hands it to the listener.
    /// </summary>
    object UnPack();

    void SetMsgListener(ISocketDispatch listener);
}
