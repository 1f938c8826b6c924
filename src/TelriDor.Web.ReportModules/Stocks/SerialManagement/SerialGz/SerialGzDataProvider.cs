/*
 * Data source for the serial-number tracking grid. It holds the page parameters and turns them
 * into arguments for the Gp_QuerySerialBill stored procedure. The constructor hands the session
 * connection string and the parameters to the in-memory report base, and clears the first-load
 * skip when FirstShow is set. SetQueryParams replaces the stored parameters, and Query reads them
 * each time it runs. The operator id always comes from the session, not from the parameter object.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement.SerialGz
{
    [Serializable]
    public class SerialGzDataProvider : ReportMemoryDataSource<SerialGzPageParam>
    {
        public SerialGzDataProvider(SerialGzPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            //首次进入页面时加载全部数据
            if (argument.FirstShow)
            {
                // Only a true FirstShow changes this flag; otherwise the base class's own setting
                // for the first query stays in effect.
                IsFirstSkipQuery = false;
            }
        }

        public override string reportName()
        {
            return "序列号跟踪";
        }

        public override void SetQueryParams(SerialGzPageParam argument)
        {
            // Query reads queryParams on every run, so whatever is stored here decides the filters
            // of the next query.
            queryParams = argument;
        }


        protected override DataTable Query()
        {
            var par = new SqlDbParameters();
            // The operator id is taken from the current session, not from the OperatorID property
            // of the parameters.
            par.Add("@OperatorId", SessionManager.EID); //操作员的ID
            par.Add("@Serial", queryParams.Serial.AsEmptyIfNull()); //序列号
            par.Add("@querytype", queryParams.QueryType); //查询类型
            par.Add("@EID", queryParams.EID.AsEmptyIfNull()); //客户
            par.Add("@DID", queryParams.DID.AsEmptyIfNull()); //部门
            par.Add("@SID", queryParams.SID.AsEmptyIfNull()); //业务员
            par.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull()); //收货单位
            par.Add("@KID", queryParams.KID.AsEmptyIfNull()); //仓库
            par.Add("@PID", queryParams.PID.AsEmptyIfNull()); //商品
            par.Add("@PCID", queryParams.PCID.AsEmptyIfNull()); //商品类型
            par.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull()); //品牌
            par.Add("@WID", queryParams.WID.AsEmptyIfNull()); //预处理仓库
            // The procedure's @SubcontractBID argument is filled from the BID property.
            par.Add("@SubcontractBID", queryParams.BID.AsEmptyIfNull()); //对方分支机构
            DataTable dt = null;
            using (var dbContext = DbContextFactory.Create())
            {
                // The table is captured inside the using block and returned after the context has
                // been disposed.
                dt=  dbContext.QueryDataTable("Gp_QuerySerialBill", par);
            }
            return dt;
        }

        /// <summary>
        ///     为报表动态列（预留列）增加求合计的方式
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Passes the IsUseDefineTextSum setting to the base summary builder with fixed true
            // and false arguments.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
    }
}
