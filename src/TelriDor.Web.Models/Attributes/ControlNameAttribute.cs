/*
 * Carries one control name, set by the constructor and stored unchanged; the private setter
 * prevents later changes.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 单据控件名：绑定此字段的页面控件
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ControlNameAttribute : Attribute
    {
        public ControlNameAttribute(string controlName)
        {
            ControlName = controlName;
        }

        public string ControlName { get; private set; }
    }
}
