/*
 * Thin wrappers over Newtonsoft.Json with its default settings.
 */
using Newtonsoft.Json;

namespace VellaLix.Utils
{
    public static class JsonUtil
    {
        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>Null or empty text gives null.</summary>
        public static object toObject(string json, System.Type type)
        {
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type);
        }

        public static T toObject<T>(string json)
        {
            // Whitespace-only or malformed text is not caught here, so Newtonsoft throws.
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
