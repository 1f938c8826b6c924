/*
 * Serializable holder of one database's server, credentials, name and pool bounds; a pool value of
 * zero or less leaves that pool setting out of built connection strings.
 */
using System;

namespace TelriDor.DbConnection
{
    /// <summary>
    /// 数据库连接信息
    /// </summary>
    [Serializable]
    public class ConnectionEntity
    {
        public string DBServer { get; set; }

        public string DBUserName { get; set; }

        public string DBPassword { get; set; }

        public string DBName { get; set; }

        public int MaxPool { get; set; }

        public int MinPool { get; set; }
    }
}
