/*
 * Adds a lookup on ExpandoObject that returns a member's value, or null when the member is absent.
 */
using System;
using System.Dynamic;

namespace JalviTec.ORM
{
    public static class DynamicExtensions
    {
        public static object GetPropertyOrDefault(this ExpandoObject expando, string propertyName)
        {
            if (expando == null)
            {
                throw new ArgumentNullException("expando");
            }
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            // An ExpandoObject always implements this dictionary, so the cast succeeds; a stored
            // null and a missing name both come back as null.
            var dictionary = expando as System.Collections.Generic.IDictionary<string, object>;
            if (!dictionary.ContainsKey(propertyName))
            {
                return null;
            }
            return dictionary[propertyName];
        }
    }
}
