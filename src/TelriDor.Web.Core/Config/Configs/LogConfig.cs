/*
 * Holds the logging settings. Most property names are also handler keys in AppConfig, so invoking
 * one refreshes the log helper, log queue, log writer or database helper that reads it.
 */
using System.ComponentModel;
namespace TelriDor.Web.Core.Config.Configs
{
    public class LogConfig
    {
        [DescriptionAttribute("是否将业务日志写入到独立的数据库中")]
        public bool Separate { get; set; } = false;

        [DescriptionAttribute("从会话取连接字符串")]
        public string ConnectionStringSessionVar { get; set; } = "connectionString";

        [DescriptionAttribute("是否启用分销自定义的相关业务日志")]
        public bool FxLog { get; set; } = true;

        [DescriptionAttribute("独立业务相关日志的连接数据库")]
        public string SeparateConnection { get; set; } = "";

        [DescriptionAttribute("是否将weblog日志写入日志数据库weblog表，默认false，需要才记录")]
        public bool LogWeblog { get; set; } = false;

        [DescriptionAttribute("是否将sql日志写入日志数据库，默认false")]
        public bool LogSql { get; set; } = false;

        /// <summary>
        /// In milliseconds. With 5000, a page taking 4999 ms is skipped and one taking 5000 ms is
        /// written to weblog.
        /// </summary>
        [DescriptionAttribute("执行时间大于等于该值的页面才写weblog，单位毫秒；默认为0即都写")]
        public int LogWebElapsedThreshold { get; set; } = 5000;

        [DescriptionAttribute("执行时间大于等于该值的sql才写log，单位毫秒；默认为0即都写")]
        public int LogSqlElapsedThreshold { get; set; } = 0;

        [DescriptionAttribute("weblog表是否记录客户端网络耗时的日志，默认false")]
        public bool SaveClientLog { get; set; } = false;

        [DescriptionAttribute("是否记录事务日志,默认false")]
        public bool LogTransaction { get; set; } = true;
        
        [DescriptionAttribute("weblog 表保留最近的 10万 记录")]
        public int MaxWebLogRecordCount { get; set; } = 100000;
        [DescriptionAttribute("sqllog 表保留最近的 30万 记录")]
        public int MaxSqlLogRecordCount { get; set; } = 100000;
        
        /// <summary>
        /// Comma-separated column=sessionKey pairs; the default writes session value dbname to
        /// column profileId and userid to loginUserId.
        /// </summary>
        [DescriptionAttribute("业务指定哪些session值要写入日志数据库，参数名需统一  \"列名称=sessionKey\"")]
        public string LogSessionVar { get; set; } = "profileId=dbname,loginUserId=userid";
        
        [DescriptionAttribute("GalbeniaLog.txt.* 文件保留最近的 100 个")]
        public int MaxGalbeniaLogFileCount { get; set; } = 100;

        /// <summary>
        /// Works with LogItemWriteDelay: between inserts the writer waits 5000 ms, and each batch
        /// takes at most 10 queued items.
        /// </summary>
        [DescriptionAttribute("一次批量插入日志数据条数 默认为1")]
        public int BatchInsertCount { get; set; } = 10;
        
        [DescriptionAttribute("每次插入后等待时间，单位毫秒，等待时间越长队列存放日志越多；批量插入的总日志数越大，但每次插入数最大不超过BatchInsertCount")]
        public int LogItemWriteDelay { get; set; } = 5000;
        
        /// <summary>
        /// With 500, writing to the queue stops once it holds more than 500 items.
        /// </summary>
        [DescriptionAttribute("当日志队列超过指定的数量后，停止往队列写日志，并且将触发写日至到CarpaLog.txt，内容格式为：当前内存日志队列数超过了500，第1次")]
        public int LogQueueMaxLength { get; set; } = 500;
    }
}
