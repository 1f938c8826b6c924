using System;

namespace Galbenia.Web.Ajax.Serialization
{
    /// <summary>
    /// Converts a value read from JSON (dictionaries, lists, plain values) to a given type.
    /// </summary>
    public static class ObjectConverter
    {
        /// <param name="path">Where the value stands in the request, for messages.</param>
        public static object ConvertObjectToType(object value, Type type, JavaScriptSerializer serializer, string path)
        {
            return serializer.ConvertToType(value, type);
        }
    }
}
