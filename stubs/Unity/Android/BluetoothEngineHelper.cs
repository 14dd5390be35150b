// Stand-in for the Android app's Bluetooth helper (com.talrilor.skyworthvr.BluetoothEngineHelper): the Bluetooth link to the pad
// is a TCP connection to a loopback port (the pad stand-in listens there); states and data go back to Unity as UnitySendMessage does.
using System;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityStandIn;

namespace com.talrilor.skyworthvr
{
    public class BluetoothEngineHelper
    {
        /// <summary>The loopback port standing for the paired pad (a setting; the player's --bt-port).</summary>
        public static int Port = 10110;
        System.Net.Sockets.TcpClient link;

        public void initBluetoothEngine(object activity) => Connect();
        public void startBluetoothEngine(object activity) => Connect();
        public void retryConnect() { if (link == null) Connect(); }
        public void unBondDevice() { Drop(); UnitySendMessage("ReadState", "4"); }
        public void releaseAll(object activity) => Drop();
        public void sendMessage(string data) => sendMessage(Encoding.UTF8.GetBytes(data));
        public void sendMessage(byte[] data)
        {
            try { link?.GetStream().Write(data, 0, data.Length); }
            catch (Exception) { Drop(); }
        }

        void Connect()
        {
            Drop();
            UnitySendMessage("ReadState", "1");
            new Thread(() =>
            {
                UnitySendMessage("ReadState", "2");
                var client = new System.Net.Sockets.TcpClient();
                try { client.Connect(IPAddress.Loopback, Port); }
                catch (Exception) { UnitySendMessage("ReadState", "4"); return; }
                link = client;
                UnitySendMessage("ReadState", "3");
                UnitySendMessage("ReadDeviceName", "Pad (127.0.0.1:" + Port + ")");
                var buffer = new byte[4096];
                try
                {
                    int n;
                    while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                        UnitySendMessage("ReadData", Convert.ToBase64String(buffer, 0, n));
                }
                catch (Exception) { }
                if (link == client) { link = null; UnitySendMessage("ReadState", "4"); }
            }) { IsBackground = true }.Start();
        }

        void Drop()
        {
            var old = link;
            link = null;
            old?.Close();
        }

        // Android's UnitySendMessage: GameObject.Find(name).SendMessage(method, arg) on Unity's main thread.
        static void UnitySendMessage(string method, string arg) =>
            Host.Post(() => GameObject.Find("BlueToothManager")?.SendMessage(method, arg));
    }
}
