/*
 * Connects Unity to a Java Bluetooth helper on Android. Init gets the current activity through
 * UnityPlayer, builds the helper object and initialises its engine. Later calls such as
 * StartBluetoothEngine, RetryConnect, UnBondDevice and Send go through the same helper and do
 * nothing while it is null. Incoming strings arrive in three places. ReadData decodes Base64,
 * length-decodes the bytes, builds a SocketModel and queues it. ReadState stores the state code
 * and updates the connection UI. ReadDeviceName shows the device name.
 */
using Newtonsoft.Json.Linq;
using org.ace;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BlueToothManager:Singleton<BlueToothManager> {

    private AndroidJavaClass aJC;
    private AndroidJavaObject aJO = null;

    private AndroidJavaObject s_Interface = null;
    //for Android

    //当前蓝牙连接状态  0未初始化 1:扫描中 2:连接中 3:连接成功 4:尚未配对
    public int curBlueToothState;
    /// <summary>
    /// The members' int values, 0 to 4, match the codes stored in curBlueToothState and compared in
    /// ReadState and Send(byte[]).
    /// </summary>
    public enum BlueToothState { NotInit, Scanning, Connecting, ConnectSuccess, NotPaired }

    //连接状态文字
    public Text blueToothStateText;
    public Text blueToothDeviceText;

    public GameObject loadingImage;

    public Button retryButton;
    public Button reSetButton;
    public GameObject successImage;
    public GameObject failImage;



    private void Start() {
        Init();
    }

    //Android调用，有context参数时必须传入context
    public void Init() {
        // The null checks mean that once both objects exist, a repeat call to Init does nothing
        // and the engine is not initialised twice.
        if (aJO == null) {
            aJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            aJO = aJC.GetStatic<AndroidJavaObject>("currentActivity");
        }
        if (aJO != null && s_Interface == null) {
            s_Interface = new AndroidJavaObject("com.talrilor.skyworthvr.BluetoothEngineHelper");
            InitBluetoothEngine();
        }
    }


    public void InitBluetoothEngine() {
        print("InitBluetoothEngine");
        if (s_Interface != null) s_Interface.Call("initBluetoothEngine", aJO);
    }

    //连接
    public void StartBluetoothEngine() {
        print("StartBluetoothEngine");
        if (s_Interface != null) s_Interface.Call("startBluetoothEngine", aJO);
    }

    public void UnBondDevice() {
        print("UnBondDevice");
        if (s_Interface != null) s_Interface.Call("unBondDevice");
    }

    public void RetryConnect() {
        if (s_Interface != null) {
            print("---------------------BlueTooth RetryConnect");
            s_Interface.Call("retryConnect");
        } 
    }


    int index = 0;

    /// <summary>
    /// Test loop: every two seconds it sends a numbered string (1, 2, 3, ...) and a fixed byte
    /// payload. The byte send is dropped unless the state is ConnectSuccess.
    /// </summary>
    IEnumerator Send() {
        yield return null;
        while(true) {
            yield return new WaitForSeconds(2);
            index++;
            Send("Hi,i am String。  " + index);
            Send(Encoding.Default.GetBytes("Hi,i am Bytes。  "));
        }
    }

    //发送消息
    public void Send(string data) {

        // Unlike the byte overload, this one sends whatever the connection state is.
        if (s_Interface != null) s_Interface.Call("sendMessage", data );

    }

    //发送消息
    public void Send(byte[] data) {
        
        // Bytes are sent only while curBlueToothState equals 3 (ConnectSuccess), so anything sent
        // in any other state is dropped.
        if (s_Interface != null && curBlueToothState == (int)BlueToothState.ConnectSuccess) s_Interface.Call("sendMessage", data);

    }

    /// <summary>
    /// The model is encoded and then run through LengthCoding.encode. ReadData applies
    /// LengthCoding.decode and then decode in the opposite order.
    /// </summary>
    public void Send(SocketModel socketModel) {
        byte[] bytes = socketModel.encode();
        bytes = LengthCoding.encode(bytes);
        Send(bytes);
    }


    //读取到数据
    public void ReadData(string data) {

        print("ZZ----------------ReadData :  " + data);
        // Convert.FromBase64String throws FormatException on text that is not valid Base64, and
        // then nothing is queued.
        byte[] dataBytes = gerEncodeBytes(data);
        print("ZZ----------------dataBytes:"+dataBytes.Length);
        ByteArray byteA = new ByteArray(dataBytes);
        print("ZZ----------------dataBytes:" + byteA.Length);
        SocketModel model = new SocketModel();
        byte[] tempByte = LengthCoding.decode(byteA);
        print("ZZ----------------tempByte.Length   : "+ tempByte.Length);
        model.decode(tempByte);
        //由于是蓝牙，所以只需要使用一个普通大小的队列就行了
        TCPServerNetLogic.ServerSocketModel sSocket = new TCPServerNetLogic.ServerSocketModel();
        sSocket.data = model;
        // The decoded model is wrapped in a ServerSocketModel and pushed onto the static
        // messageList of TCPServerNetLogic, so whatever reads that list handles it.
        TCPServerNetLogic.messageList.Push(sSocket);
    }

    byte[] gerEncodeBytes(string byteStr) {

       return Convert.FromBase64String(byteStr);

    }

    //读取状态
    public void ReadState(string data) {
        print("ReadState  :  " + data);

        // int.Parse throws on text that is not a whole number; curBlueToothState then keeps its
        // old value, and neither the panel check nor the UI update runs.
        curBlueToothState = int.Parse(data);
        //开启操控是否可以进到mainpanel的检测
        MenuManager.Instance.CanEnterMainPanelCheck();

        // Each case sets all five widgets, so no stale image or button stays visible. A code with
        // no case, such as 0, leaves the UI as it was.
        switch (curBlueToothState) {

            case (int)BlueToothState.Scanning:
                
                blueToothStateText.text = "扫描中...";
                loadingImage.gameObject.SetActive(true);
                successImage.gameObject.SetActive(false);
                failImage.gameObject.SetActive(false);
                retryButton.gameObject.SetActive(false);
                reSetButton.gameObject.SetActive(false);
                break;
            case (int)BlueToothState.Connecting:
                
                blueToothStateText.text = "连接中...";
                loadingImage.gameObject.SetActive(true);
                successImage.gameObject.SetActive(false);
                failImage.gameObject.SetActive(false);
                retryButton.gameObject.SetActive(false);
                reSetButton.gameObject.SetActive(false);
                
                break;
            case (int)BlueToothState.ConnectSuccess:
                
                blueToothStateText.text = "连接成功";
                loadingImage.gameObject.SetActive(false);
                successImage.gameObject.SetActive(true);
                failImage.gameObject.SetActive(false);
                retryButton.gameObject.SetActive(false);
                reSetButton.gameObject.SetActive(false);
                break;
            // Only this state shows the retry and reset buttons and clears the device name.
            case (int)BlueToothState.NotPaired:
                
                blueToothStateText.text = "尚未配对";
                blueToothDeviceText.text = "";
                loadingImage.gameObject.SetActive(false);
                retryButton.gameObject.SetActive(true);
                reSetButton.gameObject.SetActive(true);
                successImage.gameObject.SetActive(false);
                failImage.gameObject.SetActive(true);
                break;

        }
    }

    //读取设备名
    public void ReadDeviceName(string data) {
        print("ReadDeviceName  :  " + data);

        blueToothDeviceText.text = data;
    }

    private void OnApplicationQuit() {
        // Passes the activity to the helper's releaseAll when the app quits. Nothing is called if
        // Init never created the helper.
        if (s_Interface != null) s_Interface.Call("releaseAll", aJO);
    }
}
