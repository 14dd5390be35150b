namespace org.ace
{
    // Called from background threads; OnClose once per connection.
    public interface ITcpClientLogic
    {
        void OnOpen();
        void OnData(SocketModel data);
        void OnClose();
    }
}
