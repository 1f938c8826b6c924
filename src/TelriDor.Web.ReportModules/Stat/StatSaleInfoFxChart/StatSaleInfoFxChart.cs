/*
 * Sales analysis chart page that works by day or by month, depending on Type. The parameter class
 * carries either explicit dates or year and month bounds. When Type is 'm', Initialize turns the
 * month bounds into a date range; it then sets the page title and builds the chart data provider.
 * GetItems reruns the same stored procedure for the client and reshapes its rows into x-axis
 * labels, three named series and a legend string.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.ReportModules.Stat.StatSaleInfoFxChart
{
    [Serializable]
    public class StatSaleInfoFxChartPageParam : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int StartYear { get; set; }
        public int EndYear { get; set; }
        public int StartMonth { get; set; }
        public int EndMonth { get; set; }
        public string DID { get; set; }
        public string SID { get; set; }
        public string Type { get; set; }
    }

    public class StatSaleInfoFxChart : ParamsPagerController<StatSaleInfoFxChartPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Type must be non-null here. For 'm', StartDate is the first day of StartMonth, and
            // EndDate is the first day of the following month minus one day, so EndMonth 2 yields
            // the 28th or 29th of February in EndYear. A month outside 1 to 12 makes the DateTime
            // constructor throw. Any other Type keeps the dates it arrived with.
            if (pageParams.Type.Equals("m"))//月
            {
                pageParams.StartDate = new DateTime(pageParams.StartYear, pageParams.StartMonth, 1).ToString("yyyy-MM-dd");
                pageParams.EndDate = new DateTime(pageParams.EndYear, pageParams.EndMonth, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
                Context["title"] = "销售经营情况月统计-图形分析";
                AddClientContext("title", "销售经营情况月统计-图形分析");
            }
            else
            {
                Context["title"] = "销售经营情况日统计-图形分析";
                AddClientContext("title", "销售经营情况日统计-图形分析");
            }

            Context["DataSource"] = new StatSaleInfoFxChartDataProvider(pageParams);  
        }

        [WebMethod]
        public IHashObject GetItems(StatSaleInfoFxChartPageParam queryParams, string chartstyle = "bar")//sparam
        {
            IHashObject retVal = new HashObject();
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

                // ToTable with distinct set to true keeps one row per nday value, and the loop
                // joins them with a trailing comma, so days 1 and 2 give '1,2,'. This string is
                // sent without trimming.
                DataTable XdataTable = dt.DefaultView.ToTable(true, "nday");
                string xData = "";
                for (int i = 0; i < XdataTable.Rows.Count; i++)
                {
                    xData += XdataTable.Rows[i]["nday"] + ",";
                }
                Dictionary<string, HashObject> list = new Dictionary<string, HashObject>();
                // Groups the data values by fullname and appends each one with a comma in row
                // order. For example, rows (A,1,10), (A,2,20) and (B,1,5) give A '10,20,' and B
                // '5,'. Each series also takes chartstyle as its type.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string fullName = dt.Rows[i]["fullname"].ToString();
                    if (!list.ContainsKey(fullName))
                    {
                        HashObject info = new HashObject();
                        info["name"] = fullName;
                        info["type"] = chartstyle;
                        info["data"] = string.Empty;
                        list.Add(fullName, info);
                    }
                    var data = list[fullName].GetValue<string>("data", "");
                    data += dt.Rows[i]["data"] + ",";
                    list[fullName]["data"] = data;
                }
                List<HashObject> series = new List<HashObject>();
                string legend = string.Empty;
                //销售收入合计
                HashObject xsshj = list["销售收入合计"];
                xsshj["data"] = xsshj["data"].ToString().TrimEnd(',').Split(',');
                series.Add(xsshj);
                legend += "销售收入合计,";

                HashObject xscbhj = list["销售成本合计"];
                xscbhj["data"] = xscbhj["data"].ToString().TrimEnd(',').Split(',');
                series.Add(xscbhj);
                legend += "销售成本合计,";
                HashObject xsml = list["销售毛利"];
                xsml["data"] = xsml["data"].ToString().TrimEnd(',').Split(',');
                series.Add(xsml);
                legend += "销售毛利,";
                retVal["xdata"] = xData;
                retVal["series"] = series;
                // The legend lists the three names separated by commas, without a trailing comma.
                retVal["legend"] = legend.TrimEnd(',');
                return retVal;
            }
        }
    }
}
