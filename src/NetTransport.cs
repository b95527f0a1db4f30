/*
 * Runs a TCP client that frames JSON requests as a 4-byte header plus a payload masked by XOR, and
 * parses replies the same way. Send only queues; Update sends at most one request per frame, and
 * only while no earlier one awaits a reply. A watchdog started on connect and send, and stopped on
 * connect completion or a full reply, triggers TimingOut. In short-connect mode each reply closes
 * the socket and the next request reconnects; otherwise a coroutine reconnects after a close.
 * Replies go to NetworkRoutine.NetPacketFilter, and CallBack queues handlers that Update runs.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System;

public class NetTransport : MonoBehaviour 
{
    /// <summary>
    /// Receive buffer size, and the read size used while no frame length is known.
    /// </summary>
    private const int BUFFER_LENGTH = 20480;
    /// <summary>
    /// Seconds the watchdog allows for a connect or a reply.
    /// </summary>
    private const int DATA_RECEIVE_TIME_LIMIT = 10;
    private const int HEAD_LENGTH = 4;
    /// <summary>
    /// The mid and aid bytes, counted into the length field together with the payload.
    /// </summary>
    private const int OTHER_LENGTH = 2;
    private const int RESTART_CONNECT_TIME_LIMIT = 2;
    private const int MID_INDEX = 2;
    private const int AID_INDEX = 3;
    private const byte NET_ENCRYPT_VALUE = 84;

    private static TcpClient client;
    private static NetStatus netStatus;
    private static NetDataMonitor netDataMonitor;
    private static NetTransport self;
    private static Queue<CallBackClass> callBackQueue = new Queue<CallBackClass>();
    private static Queue<CallClass> callQueue = new Queue<CallClass>();

    private static bool _isShortConnect = true;
    private static bool isStop = false;
    /// <summary>
    /// Bytes the current frame needs; BUFFER_LENGTH while unknown, so a read may fill all free
    /// space.
    /// </summary>
    private static int dataLength = BUFFER_LENGTH;
    /// <summary>
    /// Bytes held in buffer that have not yet been handed on.
    /// </summary>
    private static int packetLength = 0;
    private static float nowTiming = 0;
    private static byte[] buffer = new byte[BUFFER_LENGTH];
    /// <summary>
    /// A non-empty js means the last request has had no full reply yet, so RestartSend replays it.
    /// </summary>
    private static CallClass lastCallClass = new CallClass();
    /// <summary>
    /// Run after a connection completes; kept across reconnects in long-connect mode, cleared after
    /// one run in short-connect mode.
    /// </summary>
    private static Action ConnectOverEvent = null;

	public static TcpClient _client
	{
		get { return client; }
	}
	public static bool isShortConnect
	{
        get { return _isShortConnect; }
	}
    void Start()
    {
        DontDestroyOnLoad(this);
        self = this;
        if (!_isShortConnect)
        {
            StartCoroutine(DealRestartConnect());
        }
    }
    /// <summary>
    /// CLOSE_CONNECT stamps the close time and becomes WAIT_CONNECT; after
    /// RESTART_CONNECT_TIME_LIMIT seconds WAIT_CONNECT triggers RestartConnect, which sets RESTART
    /// so it fires once per wait.
    /// </summary>
    IEnumerator DealRestartConnect()
    {
        float disconnectTime = 0;
        while (true)
        {
            switch (netStatus)
            {
                case NetStatus.WAIT_CONNECT:
                    if (Time.realtimeSinceStartup - disconnectTime >= RESTART_CONNECT_TIME_LIMIT)
                    {
                        RestartConnect();
                    }
                    break;
                case NetStatus.CLOSE_CONNECT:
                    disconnectTime = Time.realtimeSinceStartup;
                    netStatus = NetStatus.WAIT_CONNECT;
                    break;
                default:
                    break;
            }
            yield return null;
        }
    }
    void Update()
    {
        // Cached for TimingRun, which also runs from socket callbacks and so stamps the watchdog
        // with this frame's time.
        nowTiming = Time.realtimeSinceStartup;
        NetTimingFunction();
        CallFunction();
        CallBackFunction();
    }
    private void TimingOut()
    {
        DebugText.Log("TimingOut");
        netStatus = NetStatus.TIME_OUT;
        TimingRun(false);
        if (isShortConnect)
        {
            // Reconnects, then RestartSend resends the request still held in lastCallClass.
            ConnectStart(RestartSend);
        }
        else
        {
            CloseConnect();
        }
    }
    private static void DisconnectEvent()
    {
        DebugText.Log("Disconnect");
        netStatus = NetStatus.DISCONNECT;
        CloseConnect();
    }
    public static void CloseConnect()
    {
        // The client is closed but kept, so later checks see a disconnected socket rather than
        // null.
        if (client != null)
        {
            client.Close();
            DebugText.Log("CloseConnect");
            netStatus = NetStatus.CLOSE_CONNECT;
        }
    }
    private void RestartConnect()
    {
        DebugText.Log("RestartConnect");
        netStatus = NetStatus.RESTART;
        NetDataClear();
        ConnectStart(ConnectOverEvent);
    }
    private static void SocketSetting()
    {
        buffer = new byte[BUFFER_LENGTH];
        client.Client.Blocking = false;
    }
    public static void ConnectStop()
    {
        isStop = true;
    }
    public static void ConnectStart(Action ConnectOverFunction)
    {
        // Once ConnectStop has run, every connect attempt returns here.
        if (isStop)
        {
            DebugText.Log("ConnectStop");
            return;
        }
        CloseConnect();
        DebugText.Log("ConnectStart");
        ConnectOverEvent = ConnectOverFunction;
        client = new TcpClient();
        SocketSetting();
        TimingRun(true);
        // Resolved synchronously; only the first address returned is tried.
        IPAddress[] ipAddress = Dns.GetHostAddresses(NetworkRoutine.info.Server_address);
        client.Client.BeginConnect(ipAddress[0], NetworkRoutine.info.Server_port, new AsyncCallback(ConnectCallBack), self);
    }
    /// <summary>
    /// Runs on a socket callback thread.
    /// </summary>
    private static void ConnectCallBack(IAsyncResult ar)
    {
        client.Client.EndConnect(ar);
        DebugText.Log("ConnectOver");
        netStatus = NetStatus.CONNECTED;
        TimingRun(false);
        ReceiveStart();
        if (ConnectOverEvent != null)
        {
            ConnectOverEvent();
            // Short mode runs the completion action once; long mode keeps it so each reconnect
            // replays it.
            if (isShortConnect)
            {
                ConnectOverEvent = null;
            }
        }
    }
    private static void RestartSend()
    {
        // Unanswered last request: reset receive state and queue it again.
        if (lastCallClass.js != null && lastCallClass.js != string.Empty)
        {
            NetDataClear();
            Send(lastCallClass.js, lastCallClass.mid, lastCallClass.aid);
        }
        else if (callQueue.Count > 0)
        {
            // Nothing to replay but requests waiting: open a fresh connection with no completion
            // action.
            ConnectStart(null);
        }
        else
        {
            NetworkRoutine.ConnectSucessEvent();
        }
    }
    public static void Send(string json, int mid, int aid)
    {
        callQueue.Enqueue(new CallClass(json, mid, aid));
    }
    /// <summary>
    /// Queued so the handler runs inside Update, one per frame, rather than on the socket thread.
    /// </summary>
    public static void CallBack(CallBackPacket CallBackAction, string msg)
    {
        callBackQueue.Enqueue(new CallBackClass(CallBackAction, msg));
    }
    private static void SendStart(string json, int mid, int aid)
    {
        if (lastCallClass == null)
        {
            lastCallClass = new CallClass();
        }
        // Recorded before sending so a timeout or reconnect can replay this request.
        lastCallClass.js = json;
        lastCallClass.mid = mid;
        lastCallClass.aid = aid;
        if (client.Client.Connected)
        {
            DebugText.Log("SendMsg:" + json);
            byte[] info = Encoding.UTF8.GetBytes(json);
            byte[] sendBuff = new byte[info.Length + HEAD_LENGTH];
            byte[] encryptBytes = NetEncryptOrDecrypt(info);
            encryptBytes.CopyTo(sendBuff, HEAD_LENGTH);
            // Bytes 0-1 hold payload length plus OTHER_LENGTH, big-endian; a 10-byte payload gives
            // 0 and 12, and a 14-byte frame. mid and aid keep only their low 8 bits.
            sendBuff[0] = (byte)((info.Length + OTHER_LENGTH) >> 8);
            sendBuff[1] = (byte)((info.Length + OTHER_LENGTH) & 0xff);
            sendBuff[2] = (byte)mid;
            sendBuff[3] = (byte)aid;
            // The watchdog runs until a full reply frame arrives.
            TimingRun(true);
            client.Client.BeginSend(sendBuff, 0, sendBuff.Length, SocketFlags.None, new AsyncCallback(SendCallBack), self);
        }
        else
        {
            if (isShortConnect)
            {
                // Other pending requests are dropped; only this one, now in lastCallClass, is
                // resent once connected.
                callQueue.Clear();
                ConnectStart(RestartSend);
            }
            else 
            { 
                callQueue.Clear();
                // The reconnect coroutine picks this up and then calls RestartSend.
                netStatus = NetStatus.WAIT_CONNECT;
                ConnectOverEvent = RestartSend;
            }
        }
    }
    private static void SendCallBack(IAsyncResult ar)
    {
        client.Client.EndSend(ar);
    }
    private static void ReceiveStart()
    {
        // Reads into the space after the held bytes, limited to the current frame's length once
        // that is known.
        client.Client.BeginReceive(buffer, packetLength, dataLength - packetLength, SocketFlags.None, new AsyncCallback(ReceiveCallBack), self);
    }
    private static void ReceiveCallBack(IAsyncResult ar)
    {
        int readLength = client.Client.EndReceive(ar);
        if (readLength > 0)
        {
            packetLength += readLength;
            int mid = 0;
            int aid = 0;
            int startAddress = 0;
            while (packetLength > 0)
            {
                if (packetLength >= HEAD_LENGTH)
                {
                    // The field counts payload plus mid and aid, so adding 2 for the field itself
                    // gives the whole frame: field 12 yields 14 bytes, 10 of them payload.
                    dataLength = (buffer[0 + startAddress] << 8) + buffer[1 + startAddress] + 2;
                    mid = buffer[MID_INDEX + startAddress];
                    aid = buffer[AID_INDEX + startAddress];
                    if (dataLength <= packetLength)
                    {
                        // The whole buffer is unmasked into a copy; only this frame's payload
                        // slice is decoded as text.
                        byte[] info = NetEncryptOrDecrypt(buffer);
                        string str = Encoding.UTF8.GetString(info, HEAD_LENGTH + startAddress, dataLength - HEAD_LENGTH);
                        TimingRun(false);
                        DebugText.Log("ReceivedMsg:" + str);
                        NetworkRoutine.NetPacketFilter(str, mid, aid);
                        packetLength -= dataLength;
                        startAddress += dataLength;
                        // Bytes of any following frame move to the start, so startAddress is 0
                        // again at the top of the loop.
                        Buffer.BlockCopy(buffer, startAddress, buffer, 0, packetLength);
                        startAddress = 0;
                        dataLength = BUFFER_LENGTH;
                        // Marks the last request answered so RestartSend will not replay it.
                        lastCallClass.js = string.Empty;
                    }
                    else
                    {
                        // Incomplete frame: short mode reads for the rest and leaves; long mode
                        // leaves the loop and reads again below.
                        if (isShortConnect)
                        {
                            ReceiveStart();
                            return;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (isShortConnect)
                    {
                        ReceiveStart();
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            if (!isStop)
            {
                // Short mode closes after the received frames are handled, giving one reply per
                // connection.
                if (isShortConnect)
                {
                    CloseConnect();
                }
                else
                {
                    ReceiveStart();
                }
            }
        }
        else
        {
            // A zero-byte read means the peer closed the connection.
            if (isShortConnect)
            {
                CloseConnect();
                return;
            }
            else
            {
                // DISCONNECT is followed at once by CLOSE_CONNECT, which the reconnect coroutine
                // turns into a reconnect.
                DisconnectEvent();
            }
        }
    }
    private static void NetDataClear()
    {
        // Resets the receive state so the next read starts a new frame at the buffer start.
        netDataMonitor.isTiming = false;
        dataLength = BUFFER_LENGTH;
        packetLength = 0;
    }
    private static void TimingRun(bool isRun)
    {
        netDataMonitor.isTiming = isRun;
        netDataMonitor.monitorStartTime = nowTiming;
    }
    public static bool IsTiming()
    {
        return netDataMonitor.isTiming;
    }
    private void NetTimingFunction()
    {
        // Fires when a started watchdog has run more than DATA_RECEIVE_TIME_LIMIT seconds without
        // being stopped.
        if (netDataMonitor.isTiming && Time.realtimeSinceStartup - netDataMonitor.monitorStartTime > DATA_RECEIVE_TIME_LIMIT)
        {
            TimingOut();
        }
    }
    private void CallBackFunction()
    {
        if (callBackQueue.Count > 0)
        {
            CallBackClass cbc = callBackQueue.Dequeue();
            cbc.RunCallBackFunction();
        }
    }
    /// <summary>
    /// Sends at most one queued request per frame and only while the watchdog is idle, so one
    /// request awaits a reply at a time.
    /// </summary>
    private void CallFunction()
    {
        if (isStop)
        {
            return;
        }
        if (callQueue.Count > 0)
        {
            if (client == null)
            {
                // In short mode a missing client starts a connection; the request stays queued for
                // a later frame.
                if (isShortConnect)
                {
                    ConnectStart(null);
                }
                return;
            }
            else if (client.Client == null)
            {
                if (isShortConnect)
                {
                    ConnectStart(null);
                }
                return;
            }
            else if (!client.Client.Connected && isShortConnect)
            {
                return;
            }
            if (!netDataMonitor.isTiming)
            {
                CallClass cc = callQueue.Dequeue();
                // A request with null js is removed from the queue without being sent.
                if (cc.js != null)
                {
                    SendStart(cc.js, cc.mid, cc.aid);
                }
            }
        }
    }
    void OnApplicationQuit()
    {
        if (client != null)
        {
            client.Close();
        }
    }
    /// <summary>
    /// XORs every byte with NET_ENCRYPT_VALUE into a new array; applying it twice restores the
    /// input, so one method both masks and unmasks.
    /// </summary>
    public static byte[] NetEncryptOrDecrypt(byte[] bytes)
    {
        byte[] encryptBytes = new byte[bytes.Length];
        for (int a = 0; a < bytes.Length; a++)
        {
            encryptBytes[a] = (byte)(bytes[a] ^ NET_ENCRYPT_VALUE);
        }
        return encryptBytes;
    }
}
