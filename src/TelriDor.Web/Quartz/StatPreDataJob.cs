/*
 * Runs as a Quartz job that executes StatPreData's pre-computation steps for each active,
 * undeleted account database. GetAccounts reads the account list and connection details from the
 * master database. Execute then runs on a thread-pool task, building a StatPreData from each
 * account's connection string and running its five steps in turn. An exception from any step is
 * logged and skips the remaining steps for that account only; the next account still runs.
 * DisallowConcurrentExecution keeps Quartz from overlapping two runs.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TelriDor.Web.CommonModules.StatPreData;
using TelriDor;
using Quartz;

namespace TelriDor.Web.Quartz
{
    [global::Quartz.DisallowConcurrentExecution]
    public class StatPreDataJob : global::Quartz.IJob
    {

        /// <summary>
        /// Resolved from the container each time it is read; GetAccounts reads it once per call.
        /// </summary>
        protected IDbContextFactory DbContextFactory { get { return IocInstance.Resolve<IDbContextFactory>(); } }

        public TelriDor.ILogger Logger { get; set; } = IocInstance.Resolve<TelriDor.ILogger>();

        public async Task Execute(global::Quartz.IJobExecutionContext context)
        {
            await Task.Run(()=>{

                foreach(ConnectionEntity ent in GetAccounts())
                {
                    try
                    {
                        StatPreData stpd = new StatPreData(ent.ToConnectionString());
                        // The steps run in this fixed order with an empty string and 0 as
                        // arguments, the same for every account.
                        stpd.WholeSaleDataPre("", 0);
                        stpd.ClientSaleDataPre("", 0);
                        stpd.ARDataPre(0);
                        stpd.StockGOZDataPre(0);
                        stpd.CashBankDataPre(0);
                    }
                    catch(Exception ex)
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

                // This is the same account query as in AttachFileJob. With IsSaas set to '999',
                // credentials come per company from fmd_dbinfo; otherwise every account uses the
                // cached master server and login.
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
