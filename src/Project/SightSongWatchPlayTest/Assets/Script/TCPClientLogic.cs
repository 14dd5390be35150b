/*
 * Client-side TCP networking: connecting to the server, queueing incoming messages and handling
 * them on the main thread. Awake starts a coroutine that creates TCPClientNetManager.self and a
 * TcpClient wired to TCPClientNetLogic, then starts a background thread that retries the
 * connection and announces itself once connected. TCPClientNetLogic.OnData only pushes messages
 * into a static SwapQueue. TCPClientNetMessageUtil.Update drains that queue each frame and
 * dispatches by type and command. The handlers store this client's id, reply with its player info,
 * track known players in NetWorkManager.playersInfo, and forget players reported offline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using org.ace;

using System.Threading;

/// <summary>
/// 服务器端-客户端逻辑
/// </summary>
public class TCPClientLogic : MonoBehaviour {
	public static TCPClientLogic self;
	string ConnectServerIP;
	Thread connectServerThread;

	void Awake () {
        ConnectServerIP = NetWorkManager.Instance.serverIP;
        Debug.Log("准备连接至：" + ConnectServerIP);
        StartCoroutine(CreateNetClientAndConnectServer());
	}
	IEnumerator CreateNetClientAndConnectServer(){
		// The manager is created on the frame after Awake, so code that reads
		// TCPClientNetManager.self before then sees null; DynamicBase.ServerUpdate returns early
		// in that case.
		yield return null;
		TCPClientNetManager.self = new TCPClientNetManager();
		TCPClientNetLogic tcl = new TCPClientNetLogic();
		TCPClientNetManager.self.client = new TcpClient (tcl);
		ThreadStart ts = new ThreadStart (ConnectServer);
		connectServerThread = new Thread(ts);
		connectServerThread.Start ();
	}
	/// <summary>
	/// Runs on the background thread. It sleeps 2 s before every attempt, including the first, and
	/// keeps retrying with no attempt limit until Connect returns true.
	/// </summary>
	void ConnectServer(){
		bool isConnect = false;
		while(!isConnect){
			print ("NotConnected,Reconnect after 2 seconds");
			Thread.Sleep (2000);
			isConnect = TCPClientNetManager.self.client.Connect (ConnectServerIP, 10102);
		}
		//连接上服务器 向服务器发送消息 告诉服务器我已经连接上了
		TCPClientNetManager.self.Write (NetProtocol.CONNECT, GameProtocol.CONNECT_CONNECTED, 0);
		print ("Connected");
	}
	/// <summary>
	/// Closing the client and aborting the thread stop a connection loop that may still be retrying
	/// when the application quits.
	/// </summary>
	void OnApplicationQuit(){
		Debug.Log ("OnApplicationQuit");
		if(TCPClientNetManager.self != null && TCPClientNetManager.self.client != null)
			TCPClientNetManager.self.client.Close ();
		if (connectServerThread != null)
			connectServerThread.Abort ();
	}
}

/// <summary>
/// 服务器端-客户端网络事件
/// 收到客户端消息就先把消息压如队列中 然后再其他线程从消息队列中一条一条获取处理消息
/// </summary>
public class TCPClientNetLogic : ITcpClientLogic {
	public void OnClose()
    {

    }
    public void OnData(SocketModel data)
    {
        messageList.Push(data);
    }

	public void OnOpen()
    {
        Debug.Log("OnOpen");
    }

	/// <summary>
	/// Static, so the network callback and the Update drain share one queue whichever instances
	/// they run on.
	/// </summary>
	public static SwapQueue<SocketModel> messageList = new SwapQueue<SocketModel>();
}

/// <summary>
/// 服务器端-客户端网络管理器
/// </summary>
public class TCPClientNetManager {
	public static TCPClientNetManager self;
	public TcpClient client;
	public void Write(int type, int command, object message){
		client.write (type, command, message);
	}
	/// <summary>
	/// Builds one SocketModel and writes it to every token in tokenToId; with an empty dictionary
	/// nothing is sent.
	/// </summary>
	public void Brocast(int type,int command,object message,bool safe = true){
		SocketModel msg = new SocketModel (type, command, message);
		foreach(UserToken ut in NetWorkManager.Instance.tokenToId.Keys){
			ut.write (msg);
		}
	}
	/// <summary>
	/// 转发 把收到的信息 给除自己外的所有其他人
	/// </summary>
	public void BrocastAndSendSingle(UserToken singleUserEndPointId,SocketModel other){
		// Encodes the message once and writes the same bytes to each token except the one given.
		byte[] b = other.encode ();
		foreach(UserToken ut in NetWorkManager.Instance.tokenToId.Keys){
			if (ut != singleUserEndPointId) {
				ut.write (b);
			}
		}
	}
}

/// <summary>
/// 服务器端-客户端网络收到信息后解析处理
/// </summary>
public class TCPClientNetMessageUtil : MonoBehaviour{
	/// <summary>
	/// Swaps the queue, then pops until it reports empty, handing each message to MessageReceived
	/// on the main thread.
	/// </summary>
	private void Update(){
		TCPClientNetLogic.messageList.Swap ();
		while(!TCPClientNetLogic.messageList.Empty()){
			MessageReceived (TCPClientNetLogic.messageList.Pop ());
		}
	}
	protected void MessageReceived(SocketModel model) {
		if (model.type == NetProtocol.CONNECT) {//消息类型为 客户端发来的连接协议
			switch (model.command) {
			case GameProtocol.CONNECT_CONNECTED: {//如果是 初始化客户端ID
					// The payload is the id assigned to this client; it is stored in selfInfo with
					// a fixed name and sent back as SYNC_ADDPLAYER.
					int playerID = model.getMessage<int>();
					//获取id 保存
					Debug.Log ("我是客户端,我的ID是  ：  "+ playerID);
					NetWorkManager.Instance.selfInfo = new PlayerInfoData (playerID, "zz");
					//把名称传递过去
					TCPClientNetManager.self.Write (NetProtocol.SYNC, GameProtocol.SYNC_ADDPLAYER, NetWorkManager.Instance.selfInfo);
					break;
				}
			}
		}
        else if(model.type== NetProtocol.SYNC)
        {
            switch (model.command)
            {
                case GameProtocol.SYNC_ADDPLAYER:
                    {
                        print("连接成功，创建幽灵体");

                        PlayerInfoData info= model.getMessage<PlayerInfoData>();

                        // A player id already known is ignored, and the return leaves
                        // MessageReceived without logging.
                        if (NetWorkManager.Instance.playersInfo.ContainsKey(info.id))
                            return;
                        NetWorkManager.Instance.playersInfo.Add(info.id, info);

                        // PlayerInfoData is a struct, so selfInfo.id reads 0 until
                        // CONNECT_CONNECTED has set it.
                        if (NetWorkManager.Instance.selfInfo.id == info.id)
                            Debug.Log("我连接成功！我的ID是： " + NetWorkManager.Instance.selfInfo.id);
                        else
                            Debug.Log("其他人连接成功！他的ID是： " + info.id);
                        break;
                    }
                default:
                    break;
            }
        }
		else if (model.type == NetProtocol.RESTART) {
			// RESTART messages are taken and ignored.
			return;
		}else if (model.type == NetProtocol.OFFLINE) {
			// The payload is the leaving player's id.
			int userID = model.getMessage<int>();
			Debug.Log (model.getMessage<int>());
			if (NetWorkManager.Instance != null) {
				if (NetWorkManager.Instance.tokenToId.ContainsValue (userID)) {
					// The keys are copied into a new list first, because removing from a
					// Dictionary while enumerating its Keys throws InvalidOperationException;
					// every token mapped to that id is removed.
					foreach(UserToken ut in new List<UserToken>(NetWorkManager.Instance.tokenToId.Keys)){
						if (NetWorkManager.Instance.tokenToId [ut] == userID) {
							NetWorkManager.Instance.tokenToId.Remove (ut);
						}
					}
				}
				// Dictionary.Remove returns false for a missing key rather than throwing, so an
				// unknown id is harmless here.
				NetWorkManager.Instance.playersInfo.Remove (userID);
				print (userID + "号玩家退出游戏");
			}
		}
	}
}
