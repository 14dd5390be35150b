/*
 * Starts the TCP server when its object starts. It creates the shared TCPServerNetManager, gives
 * it a TcpServer with TCPServerNetLogic as callback center, then calls init and Start on port
 * 10102. The server is closed on application quit.
 */
using org.ace;
using UnityEngine;

public class TCPServerLogic : Singleton<TCPServerLogic>
{
    private void Start()
    {
        CreateNetServer();
    }

    private DynamicData dd;

    #region Server
    private void CreateNetServer()
    {
        TCPServerNetManager.self = new TCPServerNetManager();
        TCPServerNetManager.self.server = new TcpServer(55);
        TCPServerNetManager.self.server.center = new TCPServerNetLogic();
        TCPServerNetManager.self.server.init();
        TCPServerNetManager.self.server.Start(10102);
        Debug.Log("CreateNetServer");
    }


    private void OnApplicationQuit()
    {
        print("OnApplicationQuit");
        if (TCPServerNetManager.self.server != null)
        {
            TCPServerNetManager.self.server.Close();
        }
    }
    #endregion
}
