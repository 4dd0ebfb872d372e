namespace SOLRANEX.Core.Services.Serialization
{
    /// <summary>
    /// Converts objects to and from strings.
    /// </summary>
    public interface IStringSerializer
    {
        string Serialize(object obj);

        T Deserialize<T>(string data);
    }
}
