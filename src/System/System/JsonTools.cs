using Newtonsoft.Json;

namespace System
{
    /// <summary>
    /// JSON 序列化与反序列化
    /// </summary>
    public static class JsonTools
    {
        public static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// JSON 文本转为 T，如 File.ReadAllText(path).JsonToObject&lt;List&lt;T&gt;&gt;()
        /// </summary>
        public static T JsonToObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
