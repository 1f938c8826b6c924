using System.Collections.Generic;

namespace TelriDor.Web.FrameWorks.Configuration
{
    /// <summary>
    /// 业务日志处理程序配置集合
    /// </summary>
    public class LogManagerCollection : List<LogItemAssemblyInfo>
    {
    }
}
