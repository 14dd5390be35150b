/// <summary>
/// Wi-Fi连接状态，由Android端调用ReadState设置
/// </summary>
public class WIFIStateManage : Singleton<WIFIStateManage>
{
    public enum WIFIState
    {
        Disconnected,
        ConnectSuccess
    }

    public WIFIState curWIFIState;

    //读取状态  0:未连接 1:连接成功
    public void ReadState(string data)
    {
        print("WIFI ReadState  :  " + data);

        // "0" gives Disconnected and "1" gives ConnectSuccess. Text that is not a number throws,
        // and the check below is then skipped.
        curWIFIState = (WIFIState)int.Parse(data);
        //开启操控是否可以进到mainpanel的检测
        MenuManager.Instance.CanEnterMainPanelCheck();
    }
}
