/*
 * Chart data source for the sales analysis page, filled from Qp_QuerySaleInfoFxChart with the same
 * parameters that the controller's GetItems sends.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.StatSaleInfoFxChart
{
    public class StatSaleInfoFxChartDataProvider : ChartDataSource
    {
        /// <summary>
        /// This instance is replaced by the constructor argument before DoRefresh runs.
        /// </summary>
        StatSaleInfoFxChartPageParam queryParams = new StatSaleInfoFxChartPageParam();
        public StatSaleInfoFxChartDataProvider(StatSaleInfoFxChartPageParam pageParams)
        {
            queryParams = pageParams; 
            // Data loads immediately at construction, so the parameters must already be final when
            // the object is created.
            DoRefresh();
        }

        protected override void DoRefresh()
        {
            // Clearing first keeps a second refresh from adding duplicate series.
            ClearItems();
            using (var ctx = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param
                   .Add("@OperatorID", SessionManager.EID)
                   .Add("@StartDate", queryParams.StartDate.AsEmptyIfNull())
                   .Add("@EndDate", queryParams.EndDate.AsEmptyIfNull())
                   .Add("@SID", queryParams.SID.AsEmptyIfNull())
                   .Add("@DID", queryParams.DID.AsEmptyIfNull())
                   .Add("@Type", queryParams.Type.AsEmptyIfNull());
                DataTable dt = ctx.QueryDataTable("Qp_QuerySaleInfoFxChart", param, null, null, CommandType.StoredProcedure);

                FillChartItem(AddItem("销售收入合计"), dt.Select("FullName='销售收入合计'"));
                // The cost and gross-profit series are added only when
                // LimitSetting.LIMIT_CHECKCOSTPRICE is true. Otherwise the chart shows only the
                // revenue series.
                if (Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    FillChartItem(AddItem("销售成本合计"), dt.Select("FullName='销售成本合计'"));
                    FillChartItem(AddItem("销售毛利"), dt.Select("FullName='销售毛利'"));
                }
               
            }
        }

        private void FillChartItem(ChartItem chartItem, DataRow[] rows)
        {
            foreach (var data in rows)
            {
                // Each row becomes one point, with NDay as the x label and data converted to
                // double as the value.
                chartItem.AddCoordinate(data["NDay"].ToString(), Convert.ToDouble(data["data"]));
            }
        }
    }
}
