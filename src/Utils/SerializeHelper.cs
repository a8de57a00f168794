/*
 * Thin wrappers over Json.NET's JsonConvert with its default settings; BaseModel uses the
 * deserializer to parse list strings.
 */
using Newtonsoft.Json;

namespace pelnoLio.Utils
{
    /// <summary>
    /// json 序列化
    /// </summary>
    public static class SerializeHelper
    {
        public static string JsonSerialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
