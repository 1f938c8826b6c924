/*
 * Builds the list of backup jobs for binding: it calls RCrtTb on the given BackUpJob, then reads
 * job ids and names from grasp_job in the FxMaster database joined to SQL Server Agent's
 * MSDB..sysjobs, so only jobs that still exist in the Agent appear. Deleted rows are skipped and
 * the newest moddate comes first.
 */
using System;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using Galbenia.Web.Script;
using System.Text;
using Castle.Core;
using TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Dto;



namespace TelriDor.Web.OpManage.SystemRelated.AutoBackUp.Service
{
    public class AutoBackUpService : Galbenia.Dependency.ITransientDependency
    {
        public AutoBackUpService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        protected IDbContextFactory DbContextFacotry { get; }
        protected TelriDor.DbConnection.IDbContext IDbContext { get; set; }

        /// <summary>
        /// Defaults to the shared IocInstance log but can be replaced through the setter.
        /// </summary>
        public TelriDor.ILogger Logger { get; set; } = TelriDor.Web.FrameWorks.IocInstance.Log;

        /// <summary>
        /// 绑定数据源
        /// </summary>
        /// <returns></returns>
        public AutoBackUpDataSourceDto getDatasource(BackUpJob bj)
        {
            try
            {
                bj.RCrtTb();

                AutoBackUpDataSourceDto data = new AutoBackUpDataSourceDto();

                using (var _context = DbContextFacotry.Create())
                {
                    StringBuilder sqlstr = new StringBuilder();
                    sqlstr.Append("SELECT a.jobid,a.name FROM ");
                    // AppendLine ends this line, which keeps the alias a apart from the JOIN
                    // clause that follows.
                    sqlstr.AppendLine(ConnectionUtils.GetFxMasterDBName.ToString() + "..grasp_job a");

                    sqlstr.AppendLine("JOIN MSDB..sysjobs b ON a.jobid=b.job_id WHERE a.del<>1  ORDER BY a.moddate DESC");


                    data.list = _context.Select(sqlstr.ToString());

                }
                return data;

            }
            catch (Exception err)
            {
                // Only the message is logged and null is returned, so callers must handle a null
                // result instead of an exception.
                Logger.Error(err.Message);
                
            }
            return null;

        }
    }
}
