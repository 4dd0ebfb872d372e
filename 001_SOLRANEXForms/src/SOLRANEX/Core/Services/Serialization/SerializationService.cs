/*
 * Keeps one Json.NET serializer, created along with the service, and returns that same instance
 * from every GetSerializer call.
 */
using System;

namespace SOLRANEX.Core.Services.Serialization
{
    /// <summary>
    /// Hands out the Json.NET serializer.
    /// </summary>
    public class SerializationService : AService, ISerializationService
    {
        private readonly IJsonSerializer _Serializer = new JsonNET.JsonSerializer();

        public override Type IService => typeof(ISerializationService);

        public IJsonSerializer GetSerializer()
        {
            return _Serializer;
        }
    }
}
