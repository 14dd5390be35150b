/*
 * Picks this object's network role when it wakes: the server role adds the TCP server logic and
 * its message handler, and the client role adds the client pair.
 */
using UnityEngine;

public class TcpNetManager : Singleton<TcpNetManager>
{

    public NetType curNetType = NetType.NULL;

    protected override void Awake()
    {
        base.Awake();
        // Any other value, including the default NULL, adds no network components.
        switch (curNetType)
        {
            case NetType.SERVER:
                gameObject.AddComponent<TCPServerLogic>();
                gameObject.AddComponent<TCPServerNetMessageUtil>();
                break;

            case NetType.CLIENT:
                gameObject.AddComponent<TCPClientLogic>();
                gameObject.AddComponent<TCPClientNetMessageUtil>();
                break;
        }
    }
    private void Start()
    {

    }
}
