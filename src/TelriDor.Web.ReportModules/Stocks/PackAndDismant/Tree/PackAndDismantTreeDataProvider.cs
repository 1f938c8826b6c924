/*
 * Fetches one page of the tree report from the Web_QueryPacketTreeList stored procedure and turns
 * its output parameters into report totals and extra fee columns. It follows the same pattern as
 * the line provider but sends multi-id filters and a parent id, with no user code or full name
 * filters. Query fills the shared sumData hash and the item count; AddSummaryItems and
 * ExpandColumns read sumData afterwards, so they reflect the latest query.
 */
using Galbenia.Web.Script;
using System;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using InltDbContext = TelriDor.DbConnection.IDbContext;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Tree
{
    [Serializable()]
    public  class PackAndDismantTreeDataProvider : SpDataProviderBase<PackAndDismantTreePageParam>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Fallback parent id, set to "00000" by the constructor and sent whenever the page params
        /// carry no Parid.
        /// </summary>
        protected string Parid { get; set; }
        public PackAndDismantTreeDataProvider(PackAndDismantTreePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            this.Parid = "00000";

        }
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();

            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            param.Add("@SIDS", UserInfoSetting.SID);
            param.Add("@PIDS", queryParams.PIDs.AsEmptyIfNull());
            param.Add("@unitconvert", queryParams.UnitConvert);
            // Both null and empty Parid fall back to the default, so a request without a parent id
            // still gets a value sent to the procedure.
            param.Add("@parid",(queryParams.Parid==""||queryParams.Parid==null)? this.Parid: queryParams.Parid);
            param.Add("@KOutIDS", queryParams.KOutID.AsEmptyIfNull());
            param.Add("@KInIDS", queryParams.KInID.AsEmptyIfNull());
            param.Add("@PCIDs", queryParams.PCIDs.AsEmptyIfNull());
            param.Add("@BrandID", queryParams.BrandIDs.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@isdraft", queryParams.IncludeDraft);
            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            // Zero page size becomes 1 to keep the division valid. The one-based page number is
            // ceiling((first + 1) / count): first 0 and count 50 gives page 1, first 100 gives
            // ceiling(101 / 50) = 3.
            if (count == 0)
                count = 1;
            param.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
            param.Add("@PageSize", count);

            // The procedure returns the total row count, four in/out sums as decimal(24,8), and
            // comma-separated fee column names, fee totals and fee total names.
            param.Add("@RowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            param.Add("@sum_inqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 24, 8);
            param.Add("@sum_incosttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 24, 8);
            param.Add("@sum_outqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 24, 8);
            param.Add("@sum_outcosttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 24, 8);
            param.Add("@feecolums", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            param.Add("@sumtotalstr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            param.Add("@sumnamestr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);

            DataTable dataTable;
            using (InltDbContext dataContext = DbContextFactory.Create())
            {
                dataTable = dataContext.QueryDataTable("Web_QueryPacketTreeList", param,
                    commandTimeout: null,
                    commandType: CommandType.StoredProcedure);
            }
            // Cleared every query; filled only when rows came back, so an empty result leaves
            // sumData empty and the summary falls to zeros.
            sumData.Clear();
            if (dataTable.Rows.Count > 0)
            {
                sumData.Add("sum_inqty", param.Get<decimal>("@sum_inqty"));
                sumData.Add("sum_incosttotal", param.Get<decimal>("@sum_incosttotal"));
                sumData.Add("sum_outqty", param.Get<decimal>("@sum_outqty"));
                sumData.Add("sum_outcosttotal", param.Get<decimal>("@sum_outcosttotal"));
                sumData.Add("feecolums", param.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", param.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", param.Get<string>("@sumnamestr"));
            }
            this.SetItemCount(param.Get<int>("@RowCount"));
            return dataTable;
        }
        /// <summary>
        /// Uses the sumData argument rather than the field. Fee totals are matched to names by
        /// position and each must parse as a decimal; for names "X,Y" and totals "2,3" it adds X =
        /// 2, Y = 3 and a fee total of 5.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("inqty", sumData["sum_inqty"]);
                items.Add("incosttotal", sumData["sum_incosttotal"]);
                items.Add("outqty", sumData["sum_outqty"]);
                items.Add("outcosttotal", sumData["sum_outcosttotal"]);
                // Splitting an empty string yields one empty entry, so the Any check below skips
                // the fee items when no names were returned.
                var strArray = ((string)sumData.GetValue<string>("sumnamestr","")).Split(',');
                if(strArray.Any(a=>a!="")){
                    var qtyArray = ((string)sumData.GetValue<string>("sumtotalstr", "")).Split(',');
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        items.Add(strArray[i], qtyArray[i]);
                    }
                    if (qtyArray.Length != 0)
                    {
                        items.Add("费用合计",qtyArray.Sum(a=>decimal.Parse(a)));
                    }
                }
            }
            else
            {
                items.Add("inqty", 0);
                items.Add("incosttotal", 0);
                items.Add("outqty", 0);
                items.Add("outcosttotal", 0);   
            }

        }
        protected override IHashObject DoSum(out int itemCount)
        {
                itemCount = this.rowCount.GetValue<int>("intRowCount", 0);
            return this.sumData;
        }
        public override void SetQueryParams(PackAndDismantTreePageParam arguemnt)
        {
            this.queryParams = arguemnt;
        }
        /// <summary>
        /// Any empty entry in feecolums, including an empty string, discards all fee columns. A new
        /// entry is appended, and every entry in the list gets the name Customer plus one caption
        /// and one lowercase data field per fee column.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            string[] feeColumns = ((string)sumData.GetValue<string>("feecolums", "")).Split(',');
            if (feeColumns.Any(a => a == ""))
            {
                feeColumns = new string[0];
            }
            list.Add(new ColumnExpandInfo());
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (var s in feeColumns)
                {
                    item.Captions.Add(s);
                    item.DataFields.Add(s.ToLower());
                }
            }
        }
    }
}
