/*
 * Reads and removes SQL Server maintenance plans kept in msdb. getDataSource joins plans to their
 * job links and jobs, and returns only the rows tagged as database-clean plans. delete builds one
 * parameterized batch that removes the job and then the plan. Before that batch runs, delete calls
 * CheckSysPlanData to decide whether the plan's database rows must also be removed.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using System.Linq;
using System.Text;
using TelriDor.Web.OpManage.DBManagement.DataBaseClean.Dto;
using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.DBManagement.DataBaseClean.Service
{
    public class DataBaseCleanService : ITransientDependency
    {
        protected IDbContextFactory DbContextFacotry { get; }
        #region 数据

        protected IDbContext IDbContext { get; set; }

        #endregion
        public DataBaseCleanService(IDbContextFactory dbContextFacotry)
        {
            DbContextFacotry = dbContextFacotry;
        }

        /// <summary>
        ///获取数据源 
        /// </summary>
        /// <returns></returns>
        public IHashObjectList getDataSource()
        { 

            IHashObjectList phos = null;
            StringBuilder sb = new StringBuilder();
            // The leading use msdb makes the unqualified sysdbmaintplans, sysdbmaintplan_jobs and
            // sysjobs names resolve there. Only plans with user_defined_1 = 1, user_defined_2 =
            // 'DataBaseClean' and a linked job are returned, one row per plan-job pair.
            sb.Append(" use msdb ");

            sb.Append(" select p.plan_id,p.plan_name,p.date_created,j.enabled,r.job_id from ");
            sb.Append(" sysdbmaintplans p,sysdbmaintplan_jobs r,sysjobs j  ");
            sb.Append(" where p.user_defined_1 = 1 and p.user_defined_2='DataBaseClean' ");
            sb.Append(" and p.plan_id=r.plan_id and r.job_id=j.job_id  ");
            using (var db = DbContextFacotry.CreateDbContext(ConnectionUtils.GetConnectionString("msdb")))
            {
                phos = db.Select(sb.ToString());

            }
            return phos; 
        } 

        /// <summary>
        /// Missing plan_id or job_id keys become empty strings. The batch acts only when that
        /// plan-job pair exists in sysdbmaintplan_jobs. It then deletes the job, then the plan's
        /// database rows if any, then the plan itself, in that order.
        /// </summary>
        internal void delete(IHashObject data)
        {
            using (var db = DbContextFacotry.Create())
            {
                SqlDbParameters paramters = new SqlDbParameters();
                paramters.Add("@planid", data.GetValue<string>("plan_id", ""));
                paramters.Add("@jobid", data.GetValue<string>("job_id", ""));

                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(" use msdb ");

                strBuilder.Append(@" if((select count(0) from sysdbmaintplan_jobs where plan_id=@planid");
                strBuilder.Append(@"  And job_id=@jobid");
                strBuilder.Append(@")>0) begin");
                strBuilder.Append(@" exec sp_delete_job @job_id = @jobid");
                strBuilder.Append(@" ");
                // This check runs as its own query before the batch executes. Whether the
                // database-row delete is included is therefore decided in C# from the state at
                // that moment, not inside the batch.
                if (CheckSysPlanData(db, data.GetValue<string>("plan_id", "")))
                {
                    strBuilder.Append(@"delete from  sysdbmaintplan_databases where plan_id=@planid");
                }
                strBuilder.Append(@" exec sp_delete_maintenance_plan @plan_id = @planid");
                strBuilder.Append(@" end ");

                db.Execute(strBuilder.ToString(), paramters); 
            }
        } 

        /// <summary>
        /// True when msdb holds at least one sysdbmaintplan_databases row for the plan. It runs on
        /// the caller's context, which delete passes in.
        /// </summary>
        public bool CheckSysPlanData(IDbContext db, string planid)
        {
            string sql = @"use msdb select * from  sysdbmaintplan_databases where plan_id=@planid";
            SqlDbParameters paramters = new SqlDbParameters();
            paramters.Add("@planid", planid);
            return db.Select(sql, paramters).Count > 0;

        }
    }
}
