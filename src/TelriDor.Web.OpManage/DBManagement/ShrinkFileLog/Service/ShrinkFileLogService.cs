/*
 * Lists databases and shrinks a database's transaction log. DataBases calls a stored procedure on
 * the master context. ShrinkLog first looks up the log file's logical name in sys.master_files. It
 * then runs one batch that switches the recovery model, truncates the log file and switches the
 * model back.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage.DBManagement.ShrinkFileLog.Dto;
using System;
using System.Linq;

namespace TelriDor.Web.OpManage.DBManagement.ShrinkFileLog.Service
{
    public class ShrinkFileLogService : ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        #region 数据

        protected IDbContext IDbContext { get; set; }

        #endregion
        public ShrinkFileLogService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        public IHashObjectList DataBases()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                SqlDbParameters paramters = new SqlDbParameters();

                // The procedure receives a fixed table name plus the master database name, version
                // and product tag. Its result list is returned as is.
                paramters.Add("@zttablename", "Sys_SysData");
                paramters.Add("@masterdb", ConnectionUtils.GetFxMasterDBName.ToString());
                paramters.Add("@version", TelriDor.Web.Core.VersionInfo.GetVersion.ToString());
                paramters.Add("@productType", TelriDor.Web.Core.VersionInfo.ProductTag.ToString());

                return db.Select("GP_RWXZTSelect",paramters,null, null, System.Data.CommandType.StoredProcedure,true);
            }
        }

        public void ShrinkLog(string dbName)
        {
            using (var db=IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The name is escaped two ways: quotes are doubled for the db_id('...') literal,
                // and closing brackets are doubled for [..] identifiers. For example, a'b]c
                // becomes a''b]c and a'b]]c. A null name is treated as empty.
                string quotedName = (dbName ?? string.Empty).Replace("'", "''");
                string bracketName = (dbName ?? string.Empty).Replace("]", "]]");
                string sql = string.Format("select name from sys.master_files WHERE database_id=db_id('{0}') and type_desc='LOG'", quotedName);
                var row = db.ExecuteFirstRowSQL(sql);
                // For an unknown name db_id returns NULL, so no row comes back and nothing is
                // altered.
                if (row!=null && row[0]!=null)
                {
                    string logName = Convert.ToString(row[0]);
                    // In simple recovery the inactive log can be truncated, and TRUNCATEONLY then
                    // releases free space at the file's end; the target size 0 is ignored with
                    // TRUNCATEONLY. Afterwards the database is set to full recovery, whatever
                    // model it had before.
                    sql = string.Format(@" use [{0}];
                                        alter database [{0}] set recovery simple;
                                        dbcc shrinkfile('{1}',0,TRUNCATEONLY);
                                        alter database [{0}] Set recovery full;",bracketName,(logName ?? string.Empty).Replace("'", "''"));
                    db.Execute(sql);
                }
            }
        }
    }
}
