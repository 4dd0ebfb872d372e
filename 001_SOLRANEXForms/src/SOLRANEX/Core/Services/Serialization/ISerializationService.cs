namespace SOLRANEX.Core.Services.Serialization
{
    /// <summary>
    /// Hands out the application's serializer.
    /// </summary>
    public interface ISerializationService : IService
    {
        IJsonSerializer GetSerializer();
    }
}
