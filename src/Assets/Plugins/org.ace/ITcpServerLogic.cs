namespace org.ace
{
    // Called from background threads; OnClose once per connection.
    public interface ITcpServerLogic
    {
        void OnConnect(UserToken token);
        void OnData(UserToken token, SocketModel data);
        void OnClose(UserToken token, string error);
    }
}
