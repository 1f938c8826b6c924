/*
 * JavaScriptSerializer reads this with GetCustomAttribute and inheritance, so subclasses of a
 * marked class also get lower-case keys.
 */
using System;

namespace Galbenia.Web.Ajax
{
    /// <summary>
    /// 实体类：LowerCaseKey 时序列化出的键为小写属性名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class EntityClassAttribute : Attribute
    {
        public bool LowerCaseKey { get; set; }

        /// <summary>
        /// 对应的表名
        /// </summary>
        public string TableName { get; set; }
    }
}
