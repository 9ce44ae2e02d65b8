/*
 * Thin wrappers over Newtonsoft.Json's JsonConvert, with default settings, turning an object into
 * JSON text and back.
 */
using Newtonsoft.Json;

namespace DorsaTia.Util
{
    public static class SerializeUtil
    {
        public static string SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeFromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
