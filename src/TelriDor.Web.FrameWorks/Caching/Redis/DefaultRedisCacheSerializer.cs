/*
 * Turns cache values into text that remembers their type: the assembly-qualified type name, then
 * the separator, then the JSON. Reading splits that text and rebuilds an object of the named type.
 */
using System;
using Newtonsoft.Json;

namespace TelriDor.Web.FrameWorks.Caching.Redis
{
    /// <summary>
    /// 默认序列化: "类型的程序集限定名丨JSON", 反序列化时按类型还原
    /// </summary>
    public class DefaultRedisCacheSerializer : IRedisCacheSerializer
    {
        /// <summary>
        /// An assembly-qualified type name never contains this character, so its first occurrence
        /// always ends the type part, even if the JSON after it contains the same character.
        /// </summary>
        public const char TypeSeperator = '丨';

        public virtual string Serialize(object value, Type type)
        {
            return $"{type.AssemblyQualifiedName}{TypeSeperator}{JsonConvert.SerializeObject(value)}";
        }

        public virtual object Deserialize(string objbyte)
        {
            if (string.IsNullOrEmpty(objbyte))
            {
                return null;
            }
            // Example: "System.Int32, mscorlib, …丨5" splits at the separator into the type name
            // and "5", which is then read back as the int 5.
            var index = objbyte.IndexOf(TypeSeperator);
            if (index < 0)
            {
                // Text with no separator is not in this format, so it is returned unchanged as a
                // string.
                return objbyte;
            }
            // Passing true makes an unresolvable type name throw instead of returning null.
            var type = Type.GetType(objbyte.Substring(0, index), true);
            return JsonConvert.DeserializeObject(objbyte.Substring(index + 1), type);
        }
    }
}
