/*
 * Receives connection callbacks from the TCP server and turns each connect, data or close event
 * into a ServerSocketModel. Each one is pushed onto a static queue, which TCPServerNetMessageUtil
 * drains in Update, so game logic reacts there and not inside the callback.
 */
using org.ace;
using UnityEngine;

public class TCPServerNetLogic : ITcpServerLogic
{
    /// <summary>
    /// 存储从客户端中返回的Socket数据
    /// </summary>
    public static SwapQueue<ServerSocketModel> messageList = new SwapQueue<ServerSocketModel>();
    #region CallBack




    /// <summary>
    /// Pairs a message with the token of the connection it came from, so handlers can look up or
    /// reply to the sender.
    /// </summary>
    public class ServerSocketModel
    {
        public UserToken userToken;
        public SocketModel data;
    }


    public void OnClose(UserToken token, string error)
    {
        Debug.Log("IP: " + token.connectSocket.RemoteEndPoint + ";       ID为   ：  " + (NetWorkManager.Instance.tokenToId.ContainsKey(token) ? NetWorkManager.Instance.tokenToId[token].ToString() : "-") + " 的玩家退出了，退出原因为  ：  " + error);
        ServerSocketModel model = new ServerSocketModel();
        // A close becomes an OFFLINE-typed message with command NULL and the error text as
        // payload.
        model.data = new SocketModel(NetProtocol.OFFLINE, GameProtocol.NULL, error);
        model.userToken = token;
        messageList.Push(model);
    }

    public void OnConnect(UserToken token)
    {
        Debug.Log("id为:" + token.connectSocket.RemoteEndPoint + "的玩家连入");
        ServerSocketModel model = new ServerSocketModel();
        // A connect becomes type CONNECT with command CONNECT_CONNECTED, which the handler uses to
        // give out a player ID.
        model.data = new SocketModel(NetProtocol.CONNECT, GameProtocol.CONNECT_CONNECTED, GameProtocol.NULL);
        model.userToken = token;
        messageList.Push(model);

    }

    public void OnData(UserToken token, SocketModel data)
    {
        ServerSocketModel model = new ServerSocketModel();
        model.data = data;
        model.userToken = token;

        // A null payload is logged but still queued.
        if (data == null)
            Debug.Log("底层网络接收到的是空的！");
        Debug.Log("OnData");
        messageList.Push(model);
    }
    #endregion

}
