/*
 * Runs as a Quartz job that clears attachment files for each active, undeleted account listed in
 * the master database. For each account it passes the database name, the connection string and the
 * UploadFiles\AttachFiles folder under the application base directory to
 * AttachFileService.doClearFiles. GetAccounts builds the account list, and Execute walks it on a
 * thread-pool task. A failure on one account is logged, and the loop moves on to the next.
 * DisallowConcurrentExecution stops Quartz from starting a second run while one is still in
 * progress.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.AttachFile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TelriDor.DbConnection;
using TelriDor;
using Quartz;

namespace TelriDor.Web.Quartz
{
    [global::Quartz.DisallowConcurrentExecution]
    public class AttachFileJob : IJob
    {
        /// <summary>
        /// Resolved from the container on every access instead of being cached.
        /// </summary>
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>();

     

        public async Task Execute(IJobExecutionContext context)
        {
           
            // Task.Run wraps the synchronous work so Execute can return the awaitable task that
            // Quartz expects.
            await Task.Run(()=> {
                foreach (ConnectionEntity ent in GetAccounts())
                {
                    try
                    {
                        AttachFileService.doClearFiles(ent.DBName, ent.ToConnectionString(), AppDomain.CurrentDomain.BaseDirectory+@"UploadFiles\AttachFiles\");
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.Error, ex.Message, ex);
                    }
                }

            });
        }

        public List<ConnectionEntity> GetAccounts()
        {
            using(var context = DbContextFactory.CreateFxMaster())
            {
                ConnectionEntity ent = ConnectionUtils.GetConfigCacheEntity();

                StringBuilder strSql = new StringBuilder();

                // Checked when the query runs. If the IsSaas row holds '999', each account's
                // server and credentials come from fmd_dbinfo by companyID. Otherwise every
                // account shares the server and login of the cached master configuration, which
                // are passed in as parameters.
                strSql.AppendLine(" IF EXISTS(SELECT TOP 1 1  FROM fmd_sysConfig where configkey='IsSaas' and  configvalue='999')");
                strSql.AppendLine(" BEGIN ");
                strSql.AppendLine(@"   SELECT ac.dbname as  dbname
                                    ,db.dbserver as dbserver
		                            ,db.dbuser as dbusername
		                            ,db.dbpwd  as  dbpassword
                                FROM fmd_accountlist ac
                                LEFT JOIN  fmd_dbinfo db ON ac.companyID = db.companyID WHERE ac.actived = 1 and  ac.ISDeleted = 0  ");
                strSql.AppendLine(" END ");
                strSql.AppendLine(" ELSE  ");
                strSql.AppendLine(" BEGIN ");
                strSql.AppendLine(" SELECT ac.dbname as  dbname ");
                strSql.AppendLine(" ,@DBServer as dbserver ");
                strSql.AppendLine(" ,@DBUserName as dbusername ");
                strSql.AppendLine(" ,@DBPassword as dbpassword ");
                strSql.AppendLine(" FROM fmd_accountlist ac  where ac.actived = 1 and  ac.ISDeleted = 0  ");
                strSql.AppendLine(" END ");


                return context.Query<ConnectionEntity>(strSql.ToString(), new { DBServer = ent.DBServer, DBUserName = ent.DBUserName, DBPassword = ent.DBPassword }).ToList();
            }
        }
    }
}
