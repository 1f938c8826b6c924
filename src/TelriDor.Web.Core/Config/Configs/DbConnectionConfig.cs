/*
 * Holds database timeouts: Timeout has no initializer and starts at 0, and CommandTimeout starts
 * at 600 seconds.
 */
using System.ComponentModel;
namespace TelriDor.Web.Core.Config.Configs
{
    public class DbConnectionConfig
    {
        [DescriptionAttribute("数据库连接字符串默认连接超时时间")]
        public int Timeout { get; set; }

        [DescriptionAttribute("数据库Command默认执行的超时时间，以秒为单位")]
        public int CommandTimeout { get; set; } = 600;
    }
}
