/*
 * Passes every call to Json.NET's JsonConvert with default settings. The byte methods only add a
 * UTF-8 step around the same JSON text, so bytes from SerializeToBytes read back through the byte
 * Deserialize.
 */
using System.Text;
using Newtonsoft.Json;

namespace SOLRANEX.Core.Services.Serialization.JsonNET
{
    /// <summary>
    /// JSON through Newtonsoft Json.NET; bytes are the UTF-8 JSON text.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }

        public byte[] SerializeToBytes<T>(T obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }

        public T Deserialize<T>(byte[] data)
        {
            // The bytes are decoded as UTF-8 text, then parsed exactly as the string overload
            // would parse it.
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
    }
}
