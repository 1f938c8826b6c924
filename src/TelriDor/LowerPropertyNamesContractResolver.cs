/*
 * Lowercases the JSON name of each property that Json.NET's default contract resolver produces, so
 * a member called UserName is written and matched as username; properties with no name are
 * returned unchanged.
 */
#region 引入命名空间

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;
#endregion

namespace TelriDor
{
    /// <summary>
    /// 将属性名转换为小写的json契约解析器
    /// </summary>
    public class LowerPropertyNamesContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (property != null && !String.IsNullOrEmpty(property.PropertyName))
            {
                property.PropertyName = property.PropertyName.ToLower();
            }
            return property;
        }
    }
}
