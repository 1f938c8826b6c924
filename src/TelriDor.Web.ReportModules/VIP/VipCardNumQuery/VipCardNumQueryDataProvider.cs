/*
 * Paged data source for VIP card counts, backed by the Web_VipCardNum stored procedure. Instead of
 * a second result set, the procedure returns the total row count and two card totals through
 * output parameters. Query reads those outputs after the call, puts the totals into sumData and
 * records the row count. AddSummaryItems and DoSum read the cached totals afterwards.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Web;
using System.Data;
using DbType = System.Data.DbType;
using System.Data.SqlClient;
using TelriDor.Web.Core;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.VIP.VipCardNumQuery
{
    [Serializable]
    public class VipCardNumQueryDataProvider : SpDataProviderBase<VipCardNumQueryPageParams>
    {
        public VipCardNumQueryDataProvider(VipCardNumQueryPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }


        public override void SetQueryParams(VipCardNumQueryPageParams argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
           

            parameters.Add("@OperatorID", queryParams.OperatorID);
            parameters.Add("@StartDate", queryParams.StartDate);
            // The end date is moved forward one day and formatted as yyyy-MM-dd, so the procedure
            // receives the following day. If the text does not parse, an empty string is sent.
            string enddate = "";
            DateTime newenddate = DateTime.Now;
            if (DateTime.TryParse(queryParams.EndDate, out newenddate))
                enddate = newenddate.AddDays(1).ToString("yyyy-MM-dd");


            parameters.Add("@EndDate",enddate);
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());

            // When count is zero the page number stays 1 and @PageSize is sent as 0. Otherwise,
            // first 30 and count 15 gives ceiling(31/15) = 3.
            var pageNo = 1M;
            if (count != 0)
                pageNo = Math.Ceiling((first + 1M) / count);
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);
            // These output parameters are placeholders that the procedure fills; they are read
            // back only after QueryDataTable has run.
            parameters.Add("@RowCount",0,DbType.Int32,ParameterDirection.Output);
            parameters.Add("@sum_cardnum", 0, DbType.Int32, ParameterDirection.Output);
            parameters.Add("@sum_valuecardnum", 0, DbType.Int32, ParameterDirection.Output);
            DataTable table;
            using (var dc = DbContextFactory.Create())
            {
                table = dc.QueryDataTable("Web_VipCardNum", parameters);
            }
            //汇总
            if (table.Rows.Count > 0)
            {
                sumData.Clear();
		// Output values are read through Get<int>, so the totals are stored as ints.
		sumData["sum_cardnum"] =  parameters.Get<int>("@sum_cardnum");
		sumData["sum_valuecardnum"] = parameters.Get<int>("@sum_valuecardnum");
            }

            // Total matching rows across all pages, taken from the @RowCount output rather than
            // from the size of the returned page.
            SetItemCount(parameters.Get<int>("@RowCount"));

            return table;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
         

            if (sumData.Count > 0)
            {
                // The summary keys drop the sum_ prefix used in sumData.
                items.Add("cardnum", sumData["sum_cardnum"]);
                items.Add("valuecardnum", sumData["sum_valuecardnum"]);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // As in the other providers, the count comes from the base rowCount object.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }
    }

}
