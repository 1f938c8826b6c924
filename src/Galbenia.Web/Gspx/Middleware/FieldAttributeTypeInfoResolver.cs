/*
 * Extends the default System.Text.Json resolver so that, in a type with at least one public
 * property marked with FieldAttribute, each JSON member carrying that attribute is serialized
 * under the attribute's FieldName instead of its own name.
 */
using Galbenia.Web.ORM;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace Galbenia.Web.Gspx.Middleware
{

    public class FieldAttributeTypeInfoResolver : DefaultJsonTypeInfoResolver
    {
        private static readonly ConcurrentDictionary<Type, bool> _typeCache = new ConcurrentDictionary<Type, bool>();

        public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
        {
            var typeInfo = base.GetTypeInfo(type, options);

            if (ShouldProcessType(type) )
            {
                foreach (var property in typeInfo.Properties)
                {
                    if (property.AttributeProvider is System.Reflection.MemberInfo memberInfo)
                    {
                        var fieldAttr = memberInfo.GetCustomAttribute<Galbenia.Web.ORM.FieldAttribute>();
                        if (fieldAttr != null)
                        {
                            property.Name = fieldAttr.FieldName!
                                            ;
                        }
                    }
                }
            }
            return typeInfo;
        }

        /// <summary>
        /// The result is cached per type for the life of the process. Only public properties are
        /// checked, so a type whose only FieldAttribute sits on a field keeps its default names.
        /// </summary>
        private static bool ShouldProcessType(Type type)
        {
            return _typeCache.GetOrAdd(type, t => t
                .GetProperties()
                .Any(p => p.IsDefined(typeof(Galbenia.Web.ORM.FieldAttribute))));
        }
    }
}
