/*
 * Carries one action name, fixed at construction; the private setter keeps the argument unchanged,
 * null included, for the attribute's lifetime.
 */
using System;

namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 控件动作：选择器或控件取值的动作名
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ControlActionAttribute : Attribute
    {
        public ControlActionAttribute(string controlAction)
        {
            ControlAction = controlAction;
        }

        public string ControlAction { get; private set; }
    }
}
