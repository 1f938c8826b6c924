using System;

namespace TelriDor.Web.FrameWorks.Attributes
{
    /// <summary>
    /// Marks a page that needs a login of the given system.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IsLoginAttribute : Attribute
    {
        public IsLoginAttribute(WebSysType sysType)
        {
            this.SysType = sysType;
        }

        public WebSysType SysType { get; }
    }
}
