/*
 * Has no constructor arguments; Name and ShowSiblings default to null and false unless set in the
 * usage.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 显示名：字段在单据上的名称；ShowSiblings 时与同一控件的兄弟字段一起显示
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DisplayAttribute : Attribute
    {
        public string Name { get; set; }

        public bool ShowSiblings { get; set; }
    }
}
