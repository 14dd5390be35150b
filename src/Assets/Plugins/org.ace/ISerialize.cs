namespace org.ace
{
    // A message body (usually written with MiniEncode).
    public interface ISerialize
    {
        byte[] encode();
        void decode(byte[] data);
    }
}
