namespace SOLRANEX.Core.Services.Serialization
{
    /// <summary>
    /// Converts objects to and from bytes.
    /// </summary>
    public interface IByteSerializer
    {
        byte[] SerializeToBytes<T>(T obj);

        T Deserialize<T>(byte[] data);
    }
}
