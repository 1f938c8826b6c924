/*
 * Drives the boss-list report page and its data. The controller is guarded by
 * StatBossLimitValidator for SeePage. On load it sets the date range from the first of the current
 * month to today, both in the context and in the page params, and creates a
 * StatBossListDataProvider from those params. The provider returns an empty table on its first
 * query, and after that calls the stored procedure QP_Query_BossList with the operator EID and the
 * dates. SetQueryParams ignores an empty parameter set, so the previous dates stay in force.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using System;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stat
{
    [Galbenia.Web.Script.NeedLogin]
    [AuthorityProvider(typeof(StatBossLimitValidator), StatBossPagePowerItem.SeePage)]
    public class StatBossList : ReportBaseController<StatBossListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var now = DateTime.Now;
            // Both dates use the yyyy-MM-dd format, which is how they are passed to the procedure
            // as @StartDate and @EndDate.
            var startdate = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            var enddate = now.ToString("yyyy-MM-dd");
            base.Context["startdate"] = startdate;
            base.Context["enddate"] = enddate;
            base.pageParams.StartDate = startdate;
            base.pageParams.EndDate = enddate;
            base.Context["IsVisibleSType"] = false;
            base.Context["DataSource"] = new StatBossListDataProvider(base.pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_QP_BOSSLIST",
                PageTitle = "老板一张表"
            };
        }

    }

    [Serializable]
    public class StatBossListDataProvider : DbTreeGridDataSource<StatBossListPageParam>
    {
        protected bool IsFirstSkipQuery { get; set; }
        /// <summary>
        /// 初始化存储数据
        /// </summary>
        /// <param name="queryParams"></param>
        public StatBossListDataProvider(StatBossListPageParam queryParams)
            : base("typeid", "parid", "00000")
        {
            this.queryParams = queryParams;
            IsFirstSkipQuery = true;
        }

        protected override System.Data.DataTable DoQuery()
        {
            using (var dapper = CreateDbHelper(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, true))
            {
                // The first call, made when the page opens, returns an empty table without running
                // the procedure; every later call queries the database.
                if (IsFirstSkipQuery)
                {
                    IsFirstSkipQuery = false;
                    return new System.Data.DataTable();
                }
                dapper.AddParameter("@OperatorID", SessionManager.EID);//操作员ID 
                dapper.AddParameter("@StartDate", queryParams.StartDate);//会计期始日期 
                dapper.AddParameter("@EndDate", queryParams.EndDate);//会计期末日期 
                return dapper.ExecuteProcedure("QP_Query_BossList");
            }

        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // A non-null but empty set returns early and keeps the current queryParams; any other
            // set, null included, goes to the base and replaces queryParams with a converted copy.
            if (queryParams != null && queryParams.Count == 0)
            {
                return;
            }

            base.SetQueryParams(queryParams);

            this.queryParams = ConvertToType<StatBossListPageParam>(queryParams);
        }
    }

}
