namespace SOLRANEX.Core.Services.Serialization
{
    /// <summary>
    /// A JSON serializer working on strings and on (UTF-8) bytes.
    /// </summary>
    public interface IJsonSerializer : IStringSerializer, IByteSerializer
    {
    }
}
