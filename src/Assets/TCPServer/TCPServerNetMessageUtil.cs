/*
 * Handles queued server socket events in Unity's update loop. Each Update swaps the shared queue
 * from TCPServerNetLogic and handles every pending message in order. Connect events get the next
 * free player ID from a pool built in Awake. Type 3, command 3 starts pad-driven playback through
 * PadNetWork, and OFFLINE events are broadcast to all players with the leaving player's ID.
 */
using System.Collections.Generic;
using UnityEngine;

public class TCPServerNetMessageUtil : MonoBehaviour
{


    /// <summary>
    /// Pool of free IDs, 1 to connectedPlayerMaxNum in ascending order; with a maximum of 3 it
    /// starts as [1, 2, 3].
    /// </summary>
    public List<int> userIDRandomList = new List<int>();
    public void Awake()
    {
        for (int i = 1; i <= NetWorkManager.Instance.connectedPlayerMaxNum; i++)
        {
            userIDRandomList.Add(i);
        }
        Debug.Log("总可游玩人数为：" + NetWorkManager.Instance.connectedPlayerMaxNum);
    }

    private void Update()
    {

        TCPServerNetLogic.messageList.Swap();

        while (!TCPServerNetLogic.messageList.Empty())
        {
            TCPServerNetLogic.ServerSocketModel socketModel = TCPServerNetLogic.messageList.Pop();
            MessageReceived(socketModel);
        }
    }

    protected void MessageReceived(TCPServerNetLogic.ServerSocketModel model)
    {
        Debug.Log("MessageReceive  , data.type  :   " + model.data.type + ";   data.command   :  " + model.data.command + ";");

        if (model == null)
        {
            print("接收到空的消息体了？");
            return;
        }
    
        #region BottomConnect

        if (model.data.type == NetProtocol.CONNECT)
        {
            int command = model.data.command;
            switch (command)
            {
                //获取ID
                case GameProtocol.CONNECT_CONNECTED:
                    if (NetWorkManager.Instance != null)
                    {

                        // A token that already has an ID keeps it. A new token takes the lowest
                        // remaining ID: with [2, 3] left it gets 2 and the pool becomes [3]. With
                        // an empty pool the token gets no ID and so receives no broadcasts.
                        if (NetWorkManager.Instance.tokenToId.ContainsKey(model.userToken))
                        {
                        }
                        else if (userIDRandomList.Count > 0)
                        {
                            NetWorkManager.Instance.tokenToId.Add(model.userToken, userIDRandomList[0]);
                            userIDRandomList.RemoveAt(0);
                            MenuManager.Instance.waitForPadConnectPanel.SetActive(false);
                        }
                    }
                    break;
            }
        }
        #endregion


        if (model.data.type == 3)
        {
            int command = model.data.command;
            switch (command)
            {
                case 3:
                    DoubleIntDoubleLongData doubleIntDoubleLongData = model.data.getMessage<DoubleIntDoubleLongData>();
                    // The payload fields map in order to type, category, video ID and seek
                    // position, the order PadNetWork.PlayVideo packs them in.
                    PadNetWork.Instance.StartCoroutine(PadNetWork.Instance.SyncPlayVideo(doubleIntDoubleLongData.oneInt, doubleIntDoubleLongData.twoInt, doubleIntDoubleLongData.oneLong, doubleIntDoubleLongData.twoLong));
                    break;
            }
        }
        else if (model.data.type == NetProtocol.OFFLINE)
        {
            Debug.Log(model.data.getMessage<string>());
            if (NetWorkManager.Instance != null)
            {
                // The leaving player's ID is broadcast as OFFLINE with command 0. This method
                // neither removes the token from tokenToId nor returns the ID to the pool.
                if (NetWorkManager.Instance.tokenToId.ContainsKey(model.userToken))
                {
                    int userID = NetWorkManager.Instance.tokenToId[model.userToken];
                    TCPServerNetManager.self.Brocast(NetProtocol.OFFLINE, 0, userID);
                }
            }
        }
    }
}
