/*
 * Stores one display string given at construction; Text has a private setter, so it cannot change
 * after the attribute is created.
 */
using System;

namespace TelriDor.Web.Models
{
    /// <summary>
    /// 显示文字：字段在单据上显示的名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DisplayTextAttribute : Attribute
    {
        public DisplayTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
