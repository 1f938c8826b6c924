/*
 * Carries one database query's connection string, SQL, parameters, optional timeout and command
 * type, as read by RedisToDBQuery and WriteDataToRedis.
 */
using TelriDor.DbConnection;
using System.Data;

namespace TelriDor.Web.Core.DataProviderQuery
{
    public class DBQueryEntity
    {
        public string ConnnectionString { get; set; }

        public SqlDbParameters Parameters { get; set; }

        public string Sql { get; set; }

        public int? TimeOut { get; set; }

        public CommandType SqlCommandType { get; set; }

    }
}
