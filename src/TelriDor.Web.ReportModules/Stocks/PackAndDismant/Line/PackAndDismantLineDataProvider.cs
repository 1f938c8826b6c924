/*
 * Fetches one page of the line report from the Web_QueryPacketLineList stored procedure and turns
 * its output parameters into report totals and extra fee columns. Query builds the parameters from
 * the page params and session, runs the procedure, keeps the returned sums in the shared sumData
 * hash and reports the row count through SetItemCount. AddSummaryItems and ExpandColumns read what
 * the latest Query left in sumData, so they depend on a query having run first.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using InltDbContext = TelriDor.DbConnection.IDbContext;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.PackAndDismant.Line
{
    [Serializable()]
    public class PackAndDismantLineDataProvider : SpDataProviderBase<PackAndDismantLinePageParam>, IPagerDataColumnExpands
    {
        public PackAndDismantLineDataProvider(PackAndDismantLinePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            this.IsFirstSkipQuery = false;

        }
        /// <summary>
        /// first is the zero-based index of the first requested row and count the page size; the
        /// procedure instead expects a one-based page number.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters param = new SqlDbParameters();

            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            param.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            // @SIDS is taken from UserInfoSetting.SID, not from the page params; the line report
            // sends @parid empty, unlike the tree provider.
            param.Add("@SIDS", UserInfoSetting.SID);
            param.Add("@PID", queryParams.PID.AsEmptyIfNull());
            param.Add("@parid", "");
            param.Add("@KOutIDS", queryParams.KOutID.AsEmptyIfNull());
            param.Add("@KInIDS", queryParams.KInID.AsEmptyIfNull());
            param.Add("@PCID", queryParams.PCID.AsEmptyIfNull());
            param.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@isdraft", queryParams.IncludeDraft);
            param.Add("@unitconvert", queryParams.UnitConvert);
            param.Add("@pusercode", queryParams.PUserCode.AsEmptyIfNull());
            param.Add("@pfullname", queryParams.PFullName.AsEmptyIfNull());
            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            // A zero page size becomes 1 so the division cannot fail. With count 1 the page number
            // is first + 1; with first 40 and count 20 it is ceiling(41 / 20) = 3.
            if (count == 0)
                count = 1;
            param.Add("@PageNo", Math.Ceiling((decimal)(first + 1) / count));
            param.Add("@PageSize", count);

            // Output parameters the procedure fills: total row count, four in/out sums as
            // decimal(24,8), and three comma-separated strings holding fee column names, fee
            // totals and fee total names.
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
                dataTable = dataContext.QueryDataTable("Web_QueryPacketLineList", param,
                    commandTimeout: null,
                    commandType: CommandType.StoredProcedure);

            }
            // Cleared before refilling so totals from an earlier query never carry over; an empty
            // page leaves sumData empty, which AddSummaryItems reports as zero totals.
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
        /// Reads the sumData argument, not the field. Fee names and totals pair by position: names
        /// "A,B" with totals "1.5,2" add A = 1.5, B = 2 and a fee total of 3.5. Each total must
        /// parse as a decimal.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("inqty", sumData["sum_inqty"]);
                items.Add("incosttotal", sumData["sum_incosttotal"]);
                items.Add("outqty", sumData["sum_outqty"]);
                items.Add("outcosttotal", sumData["sum_outcosttotal"]);

                var strArray = ((string)sumData.GetValue<string>("sumnamestr", "")).Split(',');
                // An empty sumnamestr splits into one empty string, so this skips the fee items
                // when no names came back.
                if (strArray.Any(a => a != ""))
                {
                    var qtyArray = ((string)sumData.GetValue<string>("sumtotalstr", "")).Split(',');
                    for (int i = 0; i < strArray.Length; i++)
                    {
                        items.Add(strArray[i], qtyArray[i]);
                    }
                    if (qtyArray.Length != 0)
                    {
                        items.Add("费用合计", qtyArray.Sum(a => decimal.Parse(a)));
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
        public override void SetQueryParams(PackAndDismantLinePageParam arguemnt)
        {
            this.queryParams = arguemnt;
        }

        /// <summary>
        /// Builds dynamic fee columns from the feecolums output: captions keep the returned text,
        /// data fields its lowercase form. If any entry is empty, as with an empty string, no fee
        /// columns are added. A new entry is appended, then every entry in the list is named
        /// Customer and given these columns.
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
