/*
 * Runs the Web_BalanceSheetQuery stored procedure with the page's filters and keeps two footer
 * sums in memory. The constructor uses enddate to decide whether the first load runs the query.
 * Query sends the held parameters, then SetSummary recomputes the sums from the returned rows.
 * AddSummaryItems reports those sums as the total and total1 footer values. SetQueryParams copies
 * a new search's filters into the held parameters before the next Query.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsBasset
{
    [Serializable]
    public class Js_BassetReportBaseDataProvider : MemoryDataProviderBase<Js_BassetReportBasePageParam>
    {
        //合计栏
        decimal sumQty = 0;
        /// <summary>
        /// Left-side (total) and right-side (total1) sums. SetSummary fills them and
        /// AddSummaryItems reads them, so they are zero until Query has run.
        /// </summary>
        decimal sumQty1 = 0;

        public Js_BassetReportBaseDataProvider(Js_BassetReportBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            // On a first open with no end date the initial query is skipped, and the grid stays
            // empty until the user searches.
            if (!string.IsNullOrEmpty(queryParams.enddate))
            {
                base.IsFirstSkipQuery = false;//截止日期存在，初次加载执行查询
            }
            else
            {
                base.IsFirstSkipQuery = true;//截止日期不存在，跳过首次查询
            }
        }

        protected override System.Data.DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@OperatorId", queryParams.OperatorId);
                // Null strings are sent as empty text rather than as null.
                param.Add("@EndDate", queryParams.enddate.AsEmptyIfNull());//截止日期
                param.Add("@SID", queryParams.SID.AsEmptyIfNull());//当前指定经营方
                param.Add("@Category", queryParams.Category);//当前类别
                param.Add("@Level", queryParams.Level);//当前指定层级
                param.Add("@HideZero", queryParams.HideZero);//是否隐藏零余额
                param.Add("@Period", queryParams.Period.AsEmptyIfNull());//期数
                param.Add("@Year", queryParams.Year);//年
                DataTable table = dbContext.QueryDataTable("Web_BalanceSheetQuery", param,//搜索
                    commandType: System.Data.CommandType.StoredProcedure);
                SetSummary(table);
                return table;
            }
        }

        /// <summary>
        /// Both sums are reset first so a repeated query does not add onto the previous result.
        /// Each side is tested on its own, so one row can add to total but not to total1. For
        /// example, a row with an 8-character typeid and total 100 adds 100, while a 9-character
        /// typeid or a null total adds nothing.
        /// </summary>
        private void SetSummary(DataTable dt)
        {
            //初始化
            sumQty = 0M;
            sumQty1 = 0M;
            foreach (DataRow row in dt.Rows)
            {
                //查询出的合计总栏计算
                if ((row["typeid"].ToString().Length < 9) && (row["total"] != DBNull.Value))
                {
                    sumQty += Convert.ToDecimal(row["total"]);//合计数值
                }
                if ((row["typeid1"].ToString().Length < 9) && (row["total1"] != DBNull.Value))
                {
                    sumQty1 += Convert.ToDecimal(row["total1"]);//合计数值
                }
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("total", sumQty);
            items.Add("total1", sumQty1);
        }

        public override void SetQueryParams(Js_BassetReportBasePageParam argument)
        {
            // Only these filter fields are copied. OperatorId keeps the value set when the
            // parameter object was built.
            queryParams.enddate = argument.enddate.AsEmptyIfNull();
            queryParams.SID = argument.SID.AsEmptyIfNull();
            queryParams.Category = argument.Category;
            queryParams.Level = argument.Level;
            queryParams.HideZero = argument.HideZero;
            queryParams.Period = argument.Period.AsEmptyIfNull();
            queryParams.Year = argument.Year;
        }
    }
}
