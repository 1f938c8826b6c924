namespace TelriDor.Web.FrameWorks.Configuration
{
    /// <summary>
    /// 业务日志处理程序配置项: 类型、ioc名称(ClassName)、是否写日志
    /// </summary>
    public class LogItemAssemblyInfo
    {
        /// <summary>
        /// 处理程序类型(Type.GetType 可解析的名称)
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// ioc注册名, 与 LogData.LoggerActionName 一致
        /// </summary>
        public string ClassName { get; set; }

        public bool IsWriteLog { get; set; }
    }
}
