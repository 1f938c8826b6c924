/*
 * Creates the weblog, sqllog, carpalog, clientlog and clientinfo tables in a SQL Server log
 * database before logging writes to it. The script runs as one batch. Each statement tests
 * object_id first, so running the batch on every start creates only the missing tables and leaves
 * existing tables untouched. Other database types get no DDL at all.
 */
using Galbenia.Web.Script;

namespace Galbenia.Web.Extensions.Logging
{
    /// <summary>
    /// 日志库的表结构：写日志前建好缺少的日志表（SQL Server）
    /// </summary>
    internal static class LogModuleDDL
    {
        /// <summary>
        /// 写日志连续出错的次数
        /// </summary>
        public static int ErrorCount;

        /// <summary>
        /// 出错超过此次数后停用日志
        /// </summary>
        public static int MaxErrorCount = 10;

        /// <summary>
        /// object_id returns NULL only when no object of that name exists in the current database,
        /// so an existing table with other columns is kept as is rather than altered.
        /// </summary>
        private const string SqlServerTables = @"
if object_id('weblog') is null create table weblog(id int identity primary key, type int, dateTime datetime, millisecond int, elapsed bigint, businessElapsed bigint, status int, domain varchar(200), url varchar(500), params varchar(200), referrer varchar(200), ipAddress varchar(50), server varchar(50), requestbytes bigint, responsebytes bigint, requestguid varchar(50), ipLocation varchar(100), browser varchar(200), requestId varchar(50), readNetworkElapsed int, endDateTime datetime, formGuid varchar(50), dbname varchar(100), userid varchar(50));
if object_id('sqllog') is null create table sqllog(id int identity primary key, requestguid varchar(50), type int, dateTime datetime, elapsed bigint, domain varchar(200), url varchar(500), stack varchar(max), params varchar(200), ipAddress varchar(50), executeElapsed bigint, fetchElapsed bigint, _rowCount int, error varchar(400), _sql varchar(2000), requestId varchar(50), connectElapsed bigint, procedureName varchar(200), dbname varchar(100), userid varchar(50));
if object_id('carpalog') is null create table carpalog(id int identity primary key, type varchar(20), dateTime datetime, content varchar(max), exception varchar(max), ipaddress varchar(50), isdebugenabled bit, iserrorenabled bit, isfatalenabled bit, isinfoenabled bit, iswarnenabled bit, dbname varchar(100), userid varchar(50));
if object_id('clientlog') is null create table clientlog(id int identity primary key, type int, dateTime datetime, clientDateTime datetime, loadElapsed bigint, clientElapsed bigint, clientElapsedUI bigint, loadDataElapsed bigint, networkElapsed bigint, receivePackageSize bigint, title varchar(200), url varchar(500), params varchar(200), ipAddress varchar(50), requestId varchar(50), formGuid varchar(50), sendPackageSize bigint, slVersion varchar(50), requestguid varchar(50));
if object_id('clientinfo') is null create table clientinfo(id int identity primary key, type int, dateTime datetime, clientDateTime datetime, cpu varchar(200), memory varchar(200), otherInfo varchar(max), os varchar(200), slVersion varchar(50));";

        /// <summary>
        /// Takes a DbHelper aimed at the log database; for any DbType other than SqlServer the call
        /// does nothing.
        /// </summary>
        public static void CheckCreateLogTables(DbHelper db)
        {
            if (db.DbType == DbType.SqlServer)
            {
                db.ExecuteNonQuerySQL(SqlServerTables);
            }
        }
    }
}
