/*
 * Fetches the SalePreferStat detail rows from Web_QuerySalePreferStatDetail into one table. It
 * sends the same filters as SalePreferStatDataProvider plus the inherited IsReporting flag.
 * AddSummaryItems names six money columns, then passes the list to the base class together with
 * UserConfigSetting.IsUseDefineTextSum.
 */
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStatDetail
{
    /// <summary>
    /// 内容摘要：销售抹零统计详细
    /// </summary>
    [Serializable]
    public class SalePreferStatDetailDataProvider : ReportMemoryDataSource<SalePreferStatDetailPageParams>
    {
        public SalePreferStatDetailDataProvider(SalePreferStatDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            // Set in the constructor so the value is already in place before any Query call.
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(SalePreferStatDetailPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters paramItems = new SqlDbParameters();
            paramItems.Add("@OperatorID", SessionManager.EID);
            paramItems.Add("@startdate", queryParams.StartDate.AsEmptyIfNull());
            paramItems.Add("@enddate", queryParams.EndDate.AsEmptyIfNull());
            paramItems.Add("@sid", queryParams.Sid.AsEmptyIfNull());
            paramItems.Add("@did", queryParams.Did.AsEmptyIfNull());
            paramItems.Add("@eid", queryParams.Eid.AsEmptyIfNull());
            paramItems.Add("@dealbid", queryParams.DealBid.AsEmptyIfNull());
            paramItems.Add("@billtype", queryParams.BillType.AsEmptyIfNull());
            paramItems.Add("@stattype", queryParams.StatType.AsEmptyIfNull());
            // This is the only parameter that SalePreferStatDataProvider does not send; its value
            // is the inherited IsReporting flag at the time of the call.
            paramItems.Add("@isreporting", IsReporting);

            // The empty table is replaced by the procedure result inside the using block, so the
            // method returns whatever QueryDataTable produced.
            DataTable dt = new DataTable();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = db.QueryDataTable(
                "Web_QuerySalePreferStatDetail", paramItems);
            }
            return dt;
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalmoney");
            items.Add("preferencemoney");
            items.Add("preferencedmoney");
            items.Add("ntotalmoney");
            items.Add("npreferencemoney");
            items.Add("npreferencedmoney");
            // The n-prefixed columns are totalled alongside the plain ones. The two booleans
            // passed to the base are true then false, which differ from the true, true used by the
            // unfinished order provider.
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }


        public override string reportName()
        {
            return "销售抹零统计";
        }
    }
}
