/*
 * Stores a field's configuration key as the name of an enum member; both constructors fill Key
 * through ToString, so the key follows the member's spelling.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 单据字段：字段在单据配置中的键（表头 FieldKey，表体 BillFieldKeys）
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class BillFieldAttribute : Attribute
    {
        public BillFieldAttribute(FieldKey fieldKey)
        {
            Key = fieldKey.ToString();
        }

        public BillFieldAttribute(BillFieldKeys fieldKey)
        {
            Key = fieldKey.ToString();
        }

        public string Key { get; private set; }
    }
}
