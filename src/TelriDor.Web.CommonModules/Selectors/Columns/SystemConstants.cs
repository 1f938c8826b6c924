namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 系统常量 the serial selectors hand their pages
    /// </summary>
    public class SystemConstants
    {
        /// <summary>
        /// sysCount, 5 as the bill index day report sets it
        /// </summary>
        public int SYSTEM_Count { get; } = 5;
    }
}
