/*
 * Runs a TCP client. Socket operations complete in asynchronous callbacks, and Update, called
 * repeatedly from the main thread, turns their results into dispatch events. Write packs a request
 * into sendBuff and starts a send, and OnSend keeps posting sends until nothing is left. OnRecv
 * receives into recvBuff and reposts itself, while Read unpacks messages through recvProtocol,
 * whose listener is dispatch. The two sides share volatile begin and event flags and a locked log
 * queue, so Update must keep running for sends, reads, events and logs to be handled.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using UnityEngine;


public class SocketClient
    {
        public string ip;
        public int port;
        public ISocketDispatch dispatch;

        /// <summary>
        /// Running totals per command code of the sizes Pack returns for sends and UnPackHeader
        /// returns for receives, kept by Profile and printed by ShowNet.
        /// </summary>
        Dictionary<int, int> sendProfile = new Dictionary<int, int>();
        Dictionary<int, int> recvProfile = new Dictionary<int, int>();

        /// <summary>
        /// Overwrites Instance, so it returns the last SocketClient constructed. The send buffer is
        /// sized 32*1024 and the receive buffer 256*1024. The ShowNetInfo command is registered to
        /// call ShowNet.
        /// </summary>
        public SocketClient()
        {
            Instance = this;

            sendBuff = new RingBuffer(32 * 1024);
            recvBuff = new RingBuffer(256 * 1024);

            dispatch = new MsgPackDispatch();
            sendProtocol = new MsgPackProtocol(sendBuff);
            recvProtocol = new MsgPackProtocol(recvBuff);
            recvProtocol.SetMsgListener(dispatch);

            CmdTable.RegisterCommand("ShowNetInfo", ShowNet);
        }

        public static SocketClient Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Socket.Connected reflects the last socket operation, so a dropped peer can still read as
        /// connected until a send or receive fails.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return sock != null && sock.Connected;
            }
        }

        void Destroy()
        {
            Debugger.Log("socketclient destroy");
        }

        /// <summary>
        /// args[1] picks the divisor: -mb uses 1024*1024, -kb uses 1024, and anything else uses 1.
        /// Integer division truncates, so 1500 under -kb prints 1. A code with no matching Req or
        /// Resp member prints as its number.
        /// </summary>
        void ShowNet(params string[] args)
        {
            int unit = 1;
            if (args.Length > 1)
            {
                if (args[1] == "-mb") unit = 1024 * 1024;
                else if (args[1] == "-kb") unit = 1024;
            }

            Debugger.Log("Server ip is {0} port is {1}", ip, port.ToString());

            Debugger.Log("--------------------------------Send Report-----------------------------------");
            foreach (var key in sendProfile)
            {
                Req protol = (Req)key.Key;
                Debugger.Log("send protol cmd {0}, count {1}", protol, key.Value / unit);
            }
            Debugger.Log("--------------------------------Send End--------------------------------------");

            Debugger.Log("--------------------------------Recv Report-----------------------------------");
            foreach (var key in recvProfile)
            {
                Resp protol = (Resp)key.Key;
                Debugger.Log("Recv protol cmd {0}, count {1}", protol, key.Value / unit);
            }
            Debugger.Log("--------------------------------Recv End--------------------------------------");
        }

        public void AddListener(object obj,MsgDelegate listener)
        {
            dispatch.AddListener(obj,listener);
        }
        
        private class Listeners
        {
            public int cmd;
            public MsgDelegate fun;
            public Listeners(int cmd, MsgDelegate msg)
            {
                this.cmd = cmd;
                this.fun = msg;
            }
        }

        /// <summary>
        /// Removals are queued and applied at the end of Update, after BeginSend and Read, so a
        /// listener removed during dispatch stays registered until Read returns. Update exits early
        /// while sock is null, so queued removals wait for a socket.
        /// </summary>
        List<Listeners> removeList = new System.Collections.Generic.List<Listeners>();
        void RemoveListner(int cmd, MsgDelegate listener)
        {
            removeList.Add(new Listeners(cmd, listener));
        }

        public void RemoveListner(Req cmd, MsgDelegate listener)
        {
            RemoveListner((int)cmd, listener);
        }

        public void RemoveListner(Resp cmd, MsgDelegate listener)
        {
            RemoveListner((int)cmd, listener);
        }

        public System.Type GetProtocolType(int cmd)
        {
            return dispatch.GetProtocolType(cmd);
        }

        /// <summary>
        /// The request is packed into sendBuff first. BeginSend posts it only if no send is in
        /// flight and sock is connected; otherwise the data waits for OnSend's chain or a later
        /// Update.
        /// </summary>
        public virtual void Write(CmdRequest obj)
        {
            int size = sendProtocol.Pack(obj);
            BeginSend();

            Profile(sendProfile, size, obj.cmd);
        }

        /// <summary>
        /// Adds count to the entry for cmd, creating it if absent; sends of 40 and then 60 for one
        /// command leave 100.
        /// </summary>
        void Profile(Dictionary<int, int> map, int count, int cmd)
        {
            int value = -1;
            if (map.TryGetValue(cmd, out value))
            {
                value += count;
                map[cmd] = value;
            }
            else
            {
                map[cmd] = count;
            }
        }

        /// <summary>
        /// Loops while IsRecvCompletion returns true after UnPackHeader, so one call handles every
        /// message it allows and stops at the first false. Only a non-null UnPack result is
        /// credited with the header size.
        /// </summary>
        public virtual void Read()
        {
            bool continu = true;

            while (continu)
            {
                int size = recvProtocol.UnPackHeader();
                continu = recvProtocol.IsRecvCompletion();
                if (continu)
                {
                    object obj = recvProtocol.UnPack();
                    if (obj != null)
                    {
                        CmdResponse response = obj as CmdResponse;
                        Profile(recvProfile, size, response.cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Rejects the call while a connect is pending or already connected; ip must be a literal
        /// IPv4 address because it goes through IPAddress.Parse, and any other fails the connect.
        /// </summary>
        public void Connect()
        {
            if (beginConnect || IsConnected)
            {
                Debugger.Log("Already connecting");
                return;
            }

            Debugger.Log(String.Format("Begin Connect to: {0}:{1}", ip, port));
            // Setting beginConnect before the async call keeps Update returning early until
            // OnConnect or the catch below clears it.
            beginConnect = true;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                IPAddress addr = IPAddress.Parse(ip);
                sock.BeginConnect(new IPEndPoint(addr, port), OnConnect, null);
            }
            catch (Exception e)
            {
                // Fails as OnConnect does, so Update reports it and a later Connect may try again.
                eventConnFailed = true;
                beginConnect = false;
                Log(LogType.Log, "Connect failed: " + e.Message);
            }
        }

        /// <summary>
        /// Runs on a callback thread. EndConnect throws on failure, which raises eventConnFailed.
        /// On success the receive loop is started before eventConnect is set. beginConnect is
        /// cleared last in both cases, and only then does Update report the outcome.
        /// </summary>
        protected void OnConnect(IAsyncResult ar)
        {
            try
            {
                sock.EndConnect(ar);
                BeginReceive();
                eventConnect = true;
            }
            catch (Exception e)
            {
                eventConnect = false;
                eventConnFailed = true;
                Log(LogType.Log, "OnConnect failed: " + e.Message);
            }

            beginConnect = false;
        }

        /// <summary>
        /// Posts a receive straight into recvBuff, at the array, offset and length GetFreeMem
        /// reports. beginReceive is set only when a receive is actually posted, and CloseConnect
        /// waits on it after Shutdown.
        /// </summary>
        public void BeginReceive()
        {
            if (beginReceive)
            {
                Log(LogType.Error, "BeginReceive error: recveive thread is runing");
            }

            try
            {
                int length = 0;
                int offset = 0;
                byte[] buffer = recvBuff.GetFreeMem(ref length, ref offset);

                if (sock.Connected)
                {
                    beginReceive = true;
                    sock.BeginReceive(buffer, offset, length, SocketFlags.None, OnRecv, null);
                }
            }
            catch (Exception e)
            {
                beginReceive = false;
                Log(LogType.Log, "BeginReceive error: " + e.ToString());
            }
        }

        /// <summary>
        /// A positive count goes to WriteMove and the next receive is posted from this callback. A
        /// count of 0, which EndReceive returns when the peer has closed, or any exception ends the
        /// loop, clears beginReceive and raises eventDisconnect.
        /// </summary>
        protected void OnRecv(IAsyncResult ar)
        {
            if (sock == null)
            {
                Log(LogType.Log, "OnRecv error: socket is null");
                return;
            }

            int recvs = 0;
            try
            {
                recvs = sock.EndReceive(ar);
                if (recvs > 0)
                {
                    recvBuff.WriteMove(recvs);

                    // No further receive is posted while IsFull is true; this thread sleeps in 5
                    // ms steps and logs a warning on each step.
                    while (recvBuff.IsFull())
                    {
                        Log(LogType.Warning, "RecvBuff is full: recvs is " + recvs);
                        Thread.Sleep(5);
                    }

                    int length = 0;
                    int offset = 0;
                    byte[] buffer = recvBuff.GetFreeMem(ref length, ref offset);
                    if (sock.Connected)
                    {
                        sock.BeginReceive(buffer, offset, length, SocketFlags.None, OnRecv, null);
                    }
                    else
                    {
                        // A socket that dropped in between only clears beginReceive; no
                        // eventDisconnect is raised on this path.
                        Log(LogType.Log, "OnRecv BeginReceive error: the connection is closed");
                        beginReceive = false;
                    }
                }
                else
                {
                    Log(LogType.Log, "OnRecv data over");
                    eventDisconnect = true;
                    beginReceive = false;
                }
            }
            catch (Exception e)
            {
                Log(LogType.Log, "OnRecv EndReceive Over: " + e.Message);
                beginReceive = false;
                eventDisconnect = true;
            }
        }

        public void ReConnect()
        {
            if (!beginConnect)
            {
                Fiber.Instance.StartCoroutine(ReConnectCo());
            }
        }

        /// <summary>
        /// Waits for CloseConnect, which also empties both buffers, then clears event flags left
        /// from the old socket so Update does not report them. BeginSend right after Connect posts
        /// nothing until sock reports Connected; sending then resumes from Update.
        /// </summary>
        public IEnumerator ReConnectCo()
        {
            yield return Fiber.Instance.StartCoroutine(CloseConnect());

            eventConnect = false;
            eventConnFailed = false;
            eventDisconnect = false;

            dispatch.OnDisconnectOver();

            Connect();
            BeginSend();
        }

        public void Close()
        {
            Fiber.Instance.StartCoroutine(CloseConnect());
        }

        /// <summary>
        /// Tears down in order, yielding one step per wait. It first waits for no connect or send
        /// in flight, then shuts down both directions and waits for OnRecv to clear beginReceive,
        /// then closes. If Shutdown throws, beginReceive is cleared so that wait ends. Finally all
        /// flags reset and both buffers are emptied, discarding unsent data. A null sock returns at
        /// once with the buffers untouched.
        /// </summary>
        public IEnumerator CloseConnect()
        {
            Debugger.Log("CloseConnect start");

            if (sock == null)
            {
                Debugger.Log("CloseConnect Sock is null");
                yield break;
            }

            //阻塞读写中
            while (beginConnect)
            {
                yield return null;
            }

            while (beginSend)
            {
                yield return null;
            }

            if (sock != null && sock.Connected)
            {
                try
                {
                    sock.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                    //如果一次已经关闭过了,修改状态
                    Debugger.Log("Socket already shutdown");
                    beginReceive = false;
                }

                while (beginReceive)
                {
                    yield return null;
                }
            }

            if (sock != null && sock.Connected)
            {
                try
                {
                    sock.Close();
                }
                catch
                {
                    Debugger.Log("Socket already close");
                }
            }

            sock = null;
            beginConnect = false;
            beginReceive = false;
            beginSend = false;
            sendBuff.ClearDatas();
            recvBuff.ClearDatas();

            Debugger.Log("CloseConnect over");
        }

        /// <summary>
        /// beginSend allows one send chain at a time. With data queued but sock null or
        /// disconnected, nothing is posted and beginSend stays false, so the next call tries again.
        /// </summary>
        protected void BeginSend()
        {
            if (beginSend)
            {
                return;
            }

            byte[] buffer = null;
            int length = 0;
            int offset = 0;
            if (sendBuff.GetDatas(ref length, ref buffer, ref offset))
            {
                try
                {
                    if (sock != null && sock.Connected)
                    {
                        beginSend = true;
                        sock.BeginSend(buffer, offset, length, SocketFlags.None, OnSend, null);
                    }
                }
                catch (Exception e)
                {
                    Log(LogType.Log, "BeginSend error: " + e.ToString());
                    beginSend = false;
                }
            }
        }

        /// <summary>
        /// Passes the sent count to ReadMove and posts the next chunk straight from the callback
        /// while GetDatas reports more. beginSend is cleared only when nothing remains, letting the
        /// next Write or Update start a new chain. A zero count or an exception counts as a
        /// disconnect.
        /// </summary>
        protected void OnSend(IAsyncResult InAR)
        {
            if (sock == null)
            {
                Log(LogType.Log, "OnSend error: socket is null");
                return;
            }

            try
            {
                int sends = sock.EndSend(InAR);
                if (sends > 0)
                {
                    sendBuff.ReadMove(sends);

                    byte[] buffer = null;
                    int length = 0;
                    int offset = 0;
                    if (sendBuff.GetDatas(ref length, ref buffer, ref offset))
                    {
                        sock.BeginSend(buffer, offset, length, SocketFlags.None, OnSend, null);
                    }
                    else
                    {
                        beginSend = false;
                    }
                }
                else
                {
                    eventDisconnect = true;
                    beginSend = false;
                    Log(LogType.Log, "OnSend data error,send: =  " + sends);
                }
            }
            catch (Exception e)
            {
                eventDisconnect = true;
                beginSend = false;
                Log(LogType.Log, "OnSend EndSend error: " + e.Message);
            }
        }

        private class LogMsg
        {
            public LogType type;
            public string msg;
            public string stack;

            public LogMsg(LogType type, string str,string stack)
            {
                this.type = type;
                this.msg = str;
                this.stack = stack;
            }
        }

        /// <summary>
        /// Only Log, Warning and Error print; other LogType values are dropped. For warnings and
        /// errors, the captured stack sits in Debugger.threadStack for the duration of the Unity
        /// call.
        /// </summary>
        void PrintLog(string msg,string stack, LogType type)
        {
            if (type == LogType.Log)
            {
                UnityEngine.Debug.Log(msg);
            }
            else if (type == LogType.Warning)
            {
                Debugger.threadStack = stack;
                UnityEngine.Debug.LogWarning(msg);
                Debugger.threadStack = string.Empty;
            }
            else if (type == LogType.Error)
            {
                Debugger.threadStack = stack;
                UnityEngine.Debug.LogError(msg);
                Debugger.threadStack = string.Empty;
            }
        }

        List<LogMsg> logQueue = new System.Collections.Generic.List<LogMsg>();
        /// <summary>
        /// Socket callbacks log through here. Each entry is stamped with a 12-hour hh:mm:ss.fff
        /// time and the stack at the call site, under the lock FlushLog also takes.
        /// </summary>
        private void Log(LogType type, string msg)
        {
            lock (logQueue)
            {
                string stack = UnityEngine.StackTraceUtility.ExtractStackTrace();
                string str =String.Format("[{0}]: {1}", System.DateTime.Now.ToString("hh:mm:ss.fff"), msg);
                this.logQueue.Add(new LogMsg(type, str,stack));
            }
        }

        /// <summary>
        /// The Count check runs outside the lock as a quick exit, so an entry added just after it
        /// waits for the next Update. Printing and Clear happen under the lock, so a concurrent Log
        /// call blocks until flushing ends.
        /// </summary>
        void FlushLog()
        {
            if (logQueue.Count == 0)
            {
                return;
            }

            lock (logQueue)
            {
                foreach (var log in logQueue)
                {
                    PrintLog(log.msg,log.stack, log.type);
                }

                logQueue.Clear();
            }
        }

        // 主线程处理收到的消息
        public void Update()
        {
            FlushLog();
            if (beginConnect)
            {
                return;
            }

            if (eventConnFailed)
            {
                eventConnFailed = false;
                Debugger.Log("client connect is failed");
                dispatch.OnConnectFailed();
            }

            if (eventConnect)
            {
                eventConnect = false;
                Debugger.Log("client is connected");
                dispatch.OnConnected();
            }

            if (eventDisconnect)
            {
                Debugger.Log("client disconnect");
                eventDisconnect = false;
                dispatch.OnDisconnected();
            }

            if (this.sock == null)
            {
                return;
            }

            if (sock.Connected)
            {
                BeginSend();
                Read();
            }

            if (removeList.Count > 0)
            {
                foreach (var v in this.removeList)
                {
                    dispatch.RemoveListener(v.cmd, v.fun);
                }

                removeList.Clear();
            }
        }

        #region Private Variables

        Socket sock = null;
        RingBuffer sendBuff = null;
        RingBuffer recvBuff = null;
        /// <summary>
        /// The begin flags mark an operation in flight and the event flags are one-shot signals.
        /// Callback threads write them and the main thread reads them; volatile makes each write
        /// visible to the next read, but check-then-set pairs stay non-atomic.
        /// </summary>
        volatile bool beginConnect = false;
        volatile bool beginReceive = false;
        volatile bool beginSend = false;
        IProtocol recvProtocol;
        IProtocol sendProtocol;
        volatile bool eventConnect = false;
        volatile bool eventDisconnect = false;
        volatile bool eventConnFailed = false;

        #endregion
    }
