using JalviTec.DogClient.Utils;

namespace JalviTec.DogClient
{
    /// <summary>
    /// 配置
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// 试用服务器访问路径
        /// </summary>
        public string? HostUrl { get; set; }

        /// <summary>
        /// 此字段用于标识客户端当前运行的操作系统
        /// </summary>
        public string? OsType { get; internal set; }

        /// <summary>
        /// 用于唯一标识客户端设备的ID
        /// </summary>
        public string? UUID { get; internal set; }

        /// <summary>
        /// 是否是内网环境
        /// </summary>
        public bool IsNetworkInternel { get; internal set; }
    }
}
