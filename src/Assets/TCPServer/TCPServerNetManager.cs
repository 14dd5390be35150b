/*
 * Sends messages to clients through the static self instance that TCPServerLogic sets up.
 * Recipients come from the keys of NetWorkManager.Instance.tokenToId, so only connections that
 * hold a player ID get anything. A write that throws is printed and the loop moves on to the next
 * token.
 */
using System.Diagnostics;
using org.ace;


public class TCPServerNetManager
{
    public static TCPServerNetManager self;
    public TcpServer server;

    /// <summary>
    /// Builds one SocketModel and writes that same instance to every registered token.
    /// </summary>
    public void Brocast(int type, int command, object message)
    {
        SocketModel model = new SocketModel(type, command, message);
        foreach (UserToken token in NetWorkManager.Instance.tokenToId.Keys)
        {
            try
            {
                token.write(model);
            }
            catch (System.Exception e)
            {
                Debug.Print(e.Message);
            }
        }
    }


    /// <summary>
    /// Writes other to every registered token except the one mapped to userID.
    /// </summary>
    public void BrocastAndSendSingle(int userID, SocketModel other)
    {
        foreach (UserToken token in NetWorkManager.Instance.tokenToId.Keys)
        {
            if (NetWorkManager.Instance.tokenToId[token] == userID)
                continue;
            try
            {
                token.write(other);
            }
            catch (System.Exception e)
            {
                Debug.Print(e.Message);
            }
        }
    }

    /// <summary>
    /// Writes to each token mapped to userID; with no match nothing is sent.
    /// </summary>
    public void SendTo(int userID, SocketModel socketModel)
    {
        foreach (UserToken token in NetWorkManager.Instance.tokenToId.Keys)
        {
            if (NetWorkManager.Instance.tokenToId[token] == userID)
            {
                try
                {
                    token.write(socketModel);
                }
                catch (System.Exception e)
                {
                    Debug.Print(e.Message);
                }
            }

        }
    }
}
