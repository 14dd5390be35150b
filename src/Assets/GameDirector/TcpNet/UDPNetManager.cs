/*
 * Announces this machine on the local network by UDP broadcast. Start launches Open, which binds
 * one shared client to the first IPv4 address found, on port 10100. Every two seconds Open then
 * starts a coroutine that sends the first entry read from GroupID.txt to the broadcast address on
 * port 10101. A send happens only while fewer tokens are registered than connectedPlayerMaxNum.
 * OnDestroy closes the shared client.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class UDPNetManager : Singleton<UDPNetManager>
{
    UdpClient client = null;
    IPEndPoint endpoint = null;
    public string broadcastIP = "255.255.255.255";

    public void Start()
    {
        StartCoroutine(Open());
    }
    private void OnDestroy()
    {
        if (client != null) client.Close();
    }

    public IEnumerator Open()
    {
        // The client and endpoint are built only once, so a later call to Open reuses them.
        if (client == null)
        {
            client = new UdpClient(new IPEndPoint(GetIPV4(), 10100));
            endpoint = new IPEndPoint(IPAddress.Parse(broadcastIP), 10101);
        }
        while (true)
        {
            StartCoroutine(BoradConnectMessage());
            yield return new WaitForSeconds(2f);
        }
    }



    private IEnumerator BoradConnectMessage()
    {
        yield return null;
        // Once the registered token count reaches connectedPlayerMaxNum, nothing is sent, but the
        // two-second loop in Open keeps running.
        if (NetWorkManager.Instance.tokenToId.Count < NetWorkManager.Instance.connectedPlayerMaxNum)
        {
            byte[] buf = Encoding.Default.GetBytes(API.Instance.GetLocalToServerALLLineData("GroupID.txt")[0].ToString());
            print("UDP广播   :" + Encoding.Default.GetString(buf));
            client.Send(buf, buf.Length, endpoint);  //使用对多方发送数据
        }
    }

    private void RecvThread()
    {
        //在端口10101 ，同包括广播端接收所有IP的数据
        UdpClient udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 10101));
        //表示终结点无指定的地址和端口 
        IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
        while (true)
        {
            byte[] buf = udpClient.Receive(ref remoteEP); //同步接收方法，没数据就阻塞  
            string msg = Encoding.Default.GetString(buf);
            print("收到来自 ：" +remoteEP.Address +  "的   :" + msg);
            Thread.Sleep(500);
        }
    }

    public IPAddress GetIPV4()
    {
        IPAddress[] AddrList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
        for (int i = 0; i < AddrList.Length; i++)
        {
            if (AddrList[i].AddressFamily == AddressFamily.InterNetwork)
            {
                print("本机IP  : " + AddrList[i]);
                return AddrList[i];
            }
        }
        // With no IPv4 address on the host this returns IPAddress.Any, so the bind in Open listens
        // on all interfaces.
        return IPAddress.Any;

    }
}
