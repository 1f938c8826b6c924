/*
 * Redis serializer that handles CacheDataResult itself and hands every other value to
 * DefaultRedisCacheSerializer. Serialize writes the given type's assembly-qualified name, then
 * TypeSeperator, then JSON from one shared JavaScriptSerializer. Deserialize splits at the first
 * TypeSeperator and parses the remainder back only when the name resolves to CacheDataResult.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Caching.Redis;
using System;

namespace TelriDor.Web.Caches
{
    public class CacheDataResultSerializer : DefaultRedisCacheSerializer
    {
        JavaScriptSerializer serializer;
        internal const char TypeSeperator = '丨';
        public CacheDataResultSerializer()
        {
            serializer = JavaScriptSerializer.CreateInstance();

        }

        public override object Deserialize(string objbyte)
        {
            string str = objbyte as string;
            int index = str.IndexOf(TypeSeperator);
            var cs = str.Substring(0, index);

            // Type.GetType returns null for names it cannot resolve, so such values fall through
            // to the base deserializer.
            if (System.Type.GetType(cs) == typeof(CacheDataResult))
            {
                var serjson = str.Substring(index + 1);


                // A blank JSON part yields an empty string, not a CacheDataResult.
                if (string.IsNullOrWhiteSpace(serjson.Trim()))
                {
                    return string.Empty;
                }
                return serializer.Deserialize<CacheDataResult>(serjson);
            }

            return base.Deserialize(objbyte);
        }

        public override string Serialize(object value, Type type)
        {
            // This is an exact type match, so CacheDataResult<T> and any other type go through the
            // base serializer.
            if (value.GetType() == typeof(CacheDataResult))
            {

                var cacheData = value as CacheDataResult;
                string typeStr = type.AssemblyQualifiedName;
                var jsonc = serializer.Serialize(cacheData, JavaScriptSerializer.SerializationFormat.JSON);
                return $"{typeStr}{TypeSeperator}{jsonc}";
            }
            else
            {
                return base.Serialize(value, type);
            }

        }
    }
}
