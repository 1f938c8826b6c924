/*
 * Carries one description string, set by the constructor and stored unchanged; the private setter
 * prevents later changes.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 控件说明：字段与其控件的说明文字
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ControlDescAttribute : Attribute
    {
        public ControlDescAttribute(string controlDesc)
        {
            ControlDesc = controlDesc;
        }

        public string ControlDesc { get; private set; }
    }
}
