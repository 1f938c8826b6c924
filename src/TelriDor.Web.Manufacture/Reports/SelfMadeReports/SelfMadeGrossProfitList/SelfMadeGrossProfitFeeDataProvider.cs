/*
 * Loads the fee rows of the gross-profit report by running the stored procedure
 * WEB_SelfMadGrossProfit_Fee with the chosen bill and row id lists and the session EID. It also
 * declares which columns get totals, and cost totals get the "****" text instead of the plain form
 * unless the cost-price rule lets the user see them.
 */
using System;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeGrossProfitList
{
    [Serializable]
    public class SelfMadeGrossProfitFeeDataProvider : ReportMemoryDataSource<SelfMadeGrossProfitListPara>
    {
        /// <summary>
        /// The base class gets the session connection-string getter along with the query
        /// parameters, and Query reads those parameters later through this.queryParams.
        /// </summary>
        public SelfMadeGrossProfitFeeDataProvider(SelfMadeGrossProfitListPara queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams)
        {
        }

        public override string reportName()
        {
            string returnValue = "生产毛利预估查询";
            return returnValue;
        }

        public override void SetQueryParams(SelfMadeGrossProfitListPara queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// 生成统计列
        /// </summary>
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            //封装统计列方法。
            if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                // When the session EID is anything but 2 and LIMIT_CHECKCOSTPRICE is off,
                // costtotal is added with "****". That is the same text the page's Initialize puts
                // in ReportSettings_CostPrice when cost prices are hidden. In every other case
                // costtotal gets a plain total.
                items.Add("costtotal", "****");
            }
            else
            {
                items.Add("costtotal");
            }
            items.Add("qty");

            // Both base overloads run after this provider's own items are added. The second passes
            // false, true and the user's custom-text-sum setting.
            base.AddSummaryItems(items);
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters dbParams = new SqlDbParameters();

            // Both id lists go to the procedure exactly as they are held in the query parameters.
            // The operator id comes from the session, not from the client.
            dbParams.Add("@BillNumberIDList", this.queryParams.BillNumberIDList);
            dbParams.Add("@IDList", this.queryParams.IDList);
            dbParams.Add("@intOPID", SessionManager.EID);

            // The DataTable is returned from inside the using block, so it is fully built before
            // the context is disposed.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.QueryDataTable("WEB_SelfMadGrossProfit_Fee", dbParams, commandType: CommandType.StoredProcedure);
            }
        }

        public override int GetType()
        {
            return 2;
        }
    }
}
