/*
 * Loads the loss and overflow detail rows in one call to Web_QueryLoseOverFlowDetail, using the
 * detail page's parameters. It also declares the summed columns and the report name for the report
 * framework.
 */
using AutoMapper;

using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSelDetail
{
    [Serializable]
    public class ReportLossSumSelDetailDataProvider : ReportMemoryDataSource<TelriDor.Web.ReportModules.Stocks.ReportLossSumSel.ReportLossSumSelDetailPageParam>
    {
        public ReportLossSumSelDetailDataProvider(TelriDor.Web.ReportModules.Stocks.ReportLossSumSel.ReportLossSumSelDetailPageParam pageparam) : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
            // Set to false in the constructor, so this provider is not marked to skip its first
            // query.
            this.IsFirstSkipQuery = false;
        }
        /// <summary>
        /// Copies the values onto the existing queryParams object with a same-type AutoMapper map,
        /// as the summary provider does.
        /// </summary>
        public override void SetQueryParams(TelriDor.Web.ReportModules.Stocks.ReportLossSumSel.ReportLossSumSelDetailPageParam argument)
        {
            new MapperConfiguration((cfg) =>
            {
                cfg.CreateMap<TelriDor.Web.ReportModules.Stocks.ReportLossSumSel.ReportLossSumSelDetailPageParam, TelriDor.Web.ReportModules.Stocks.ReportLossSumSel.ReportLossSumSelDetailPageParam>();
            }).CreateMapper().Map(argument, queryParams);
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            parameters.Add("@OperatorId", SessionManager.EID);
            // The kid filter is sent as @ktypeid. SID is taken from the page parameter, unlike the
            // summary query, which reads it from the user settings.
            parameters.Add("@ktypeid", queryParams.kid);
            parameters.Add("@SID", queryParams.sid);
            parameters.Add("@PID", queryParams.pid);
            parameters.Add("@startdate", queryParams.startdate);
            parameters.Add("@enddate", queryParams.enddate);
            parameters.Add("@showkcinfo", queryParams.showkcinfo);
            using (var context = DbContextFactory.Create())
            {
                var table = context.QueryDataTable("Web_QueryLoseOverFlowDetail", parameters, null);
                return table;
            }
        }
        public override void AddSummaryItems(Galbenia.Web.Script.SummaryItemCollection items)
        {
            items.Add("overflowqty");
            items.Add("overflowtotal");
            items.Add("loseqty");
            items.Add("losetotal");
            // After the four loss and overflow columns are added, the base overload is called with
            // two true flags and the IsUseDefineTextSum user setting.
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            // The same text as the summary page's title.
            return "报损报溢汇总查询";
        }
    }
}
