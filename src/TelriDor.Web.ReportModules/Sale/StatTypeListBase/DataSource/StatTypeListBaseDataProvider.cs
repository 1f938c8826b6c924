/*
 * Feeds a paged sales statistics grid from one stored procedure and keeps its totals for the
 * summary row and for extra fee columns. Query maps the page parameters onto the procedure's
 * inputs, turns first/count into a page number and size, and copies the output totals into the
 * shared sumData. DoSum, AddSummaryItems and ExpandColumns only read sumData, so they reflect
 * whichever Query ran last. When that query returned no rows, sumData is empty, which gives a zero
 * row count, zero totals and no fee columns.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.ReportModules.Sale.StatTypeListBase.PageParams;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor;

namespace TelriDor.Web.ReportModules.Sale.StatTypeListBase.DataSource
{
    [Serializable]
    public class StatTypeListBaseDataProvider : SpDataProviderBase<StatTypeListBasePageParams>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Default parent id, used by Query whenever the page parameters carry a null or empty
        /// Parid.
        /// </summary>
        protected string Parid { get; set; }

        public StatTypeListBaseDataProvider(StatTypeListBasePageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, param.IsSkipFirstSearch)
        {
            Parid = "00000";
        }
        public override void SetQueryParams(StatTypeListBasePageParams argument)
        {
            queryParams = argument;
        }

        /// <summary>
        /// 查询带分页的数据集
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            var param = new SqlDbParameters();

            param.Add("@inputType", queryParams.InputType);
            param.Add("@startDate", queryParams.StartDate);
            param.Add("@endDate", queryParams.EndDate);
            param.Add("@parid", string.IsNullOrEmpty(queryParams.Parid) ? Parid : queryParams.Parid);
            param.Add("@pid", queryParams.Pid);
            param.Add("@bid", queryParams.Bid);
            param.Add("@dealbid", queryParams.Dealbid);
            param.Add("@eid", queryParams.Eid);
            param.Add("@kid", queryParams.Kid);
            param.Add("@chvOperatorID", SessionManager.EID);
            param.Add("@chkXs", queryParams.ChkXs);
            param.Add("@billType", queryParams.Billtype);
            param.Add("@did", queryParams.Did);
            param.Add("@arid", queryParams.ARID);
            param.Add("@sid", queryParams.Sid);
            param.Add("@Explain", queryParams.Explain);
            param.Add("@Comment", queryParams.Comment);
            param.Add("@unitconvert", queryParams.Unitconvert);
            param.Add("@pcid", queryParams.Pcid);
            param.Add("@ispass", queryParams.IsPass);
            param.Add("@isdraft", queryParams.IsDraft);
            param.Add("@brandid", queryParams.BrandId);
            param.Add("@createStarteDate", queryParams.CreateStartDate);
            // Both creation end dates are moved one day forward, so an end of the 5th is sent as
            // the 6th; a null date stays null because of the ?. operator.
            param.Add("@createEndDate", queryParams.CreateEndDate?.AddDays(1));
            param.Add("@createBStarteDate", queryParams.CreateBStartDate);
            param.Add("@createBEndDate", queryParams.CreateBEndDate?.AddDays(1));
            param.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            /*按单据类型汇总时使用*/
            param.Add("@searchType", queryParams.searchType);

            param.Add("@StockTypeIds", queryParams.StockTypeIds);
            

            // A count of 0 is treated as 1 so that the division below cannot divide by zero.
            var pageCount = count == 0 ? 1 : count;
            // Page numbers are 1-based and computed in decimal. With first 20 and count 10 this
            // gives ceiling(21 / 10) = 3, and first 0 with any positive count gives page 1.
            param.Add("@intPageNo", Math.Ceiling((first + 1M) / pageCount));
            param.Add("@intPageSize", pageCount);


            // The row count and totals come back as output parameters. The decimals use precision
            // 28 and scale 8, and the three strings carry comma-separated fee names and totals.
            param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@nqty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@gift_qty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@giftcosttotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@sum_discounttotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@sum_taxtotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@taxge", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@sum_costtotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@sum_maoli", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@zeropriceqty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@discountge", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            param.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            param.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);
            DataTable dt;
            // The context is disposed after the call, but the output values are still read from
            // param afterwards; the procedure may run for up to 120 seconds.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                dt = db.QueryDataTable("Web_StatTypeQuery_CarERP", param, commandTimeout: 120, commandType: CommandType.StoredProcedure);
            }

            // Cleared on every query so that totals from an earlier page or filter do not linger;
            // it is refilled only when the page has rows.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", param.Get<int>("@intRowCount"));
                sumData.Add("sum_qty", param.Get<decimal>("@sum_qty"));
                sumData.Add("nqty", param.Get<decimal>("@nqty"));
                sumData.Add("gift_qty", param.Get<decimal>("@gift_qty"));
                sumData.Add("giftcosttotal", param.Get<decimal>("@giftcosttotal"));
                sumData.Add("sum_discounttotal", param.Get<decimal>("@sum_discounttotal"));
                sumData.Add("sum_total", param.Get<decimal>("@sum_total"));
                sumData.Add("sum_taxtotal", param.Get<decimal>("@sum_taxtotal"));
                sumData.Add("taxge", param.Get<decimal>("@taxge"));
                sumData.Add("sum_costtotal", param.Get<decimal>("@sum_costtotal"));
                sumData.Add("sum_maoli", param.Get<decimal>("@sum_maoli"));
                sumData.Add("zeropriceqty", param.Get<decimal>("@zeropriceqty"));
                sumData.Add("discountge", param.Get<decimal>("@discountge"));

                sumData.Add("feecolums", param.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", param.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", param.Get<string>("@sumnamestr"));
            }

            // The item count is set from the output even when no rows came back.
            SetItemCount(param.Get<int>("@intRowCount"));
            return dt;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Falls back to 0 when Query left sumData empty.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // An empty sumData means the last query returned no rows; the else branch then reports
            // every fixed total as 0 and adds no fee entries.
            if (sumData.Count > 0)
            {
                items.Add("sum_qty", sumData["sum_qty"]);
                items.Add("nqty", sumData["nqty"]);
                items.Add("gift_qty", sumData["gift_qty"]);
                items.Add("giftcosttotal", sumData["giftcosttotal"]);
                items.Add("sum_discounttotal", sumData["sum_discounttotal"]);
                items.Add("sum_total", sumData["sum_total"]);
                items.Add("sum_taxtotal", sumData["sum_taxtotal"]);
                items.Add("taxge", sumData["taxge"]);
                items.Add("sum_costtotal", sumData["sum_costtotal"]);
                items.Add("sum_maoli", sumData["sum_maoli"]);
                items.Add("zeropriceqty", sumData["zeropriceqty"]);
                items.Add("discountge", sumData["discountge"]);
                // Fee entries are added only if some name in the comma-separated list is
                // non-empty.
                var sumNames = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (sumNames.Any(a => a != ""))
                {
                    var sumTotals = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    // Names and totals pair by index, so sumtotalstr needs at least as many
                    // entries as sumnamestr. Names "A,B" with totals "1.5,2" add A = "1.5" and B =
                    // "2" as strings.
                    for (var i = 0; i < sumNames.Length; i++)
                    {
                        items.Add(sumNames[i], sumTotals[i]);
                    }

                    if (sumTotals.Length > 0)
                    {
                        // The combined fee entry parses every total as a decimal, so the example
                        // above gives 3.5; any non-numeric total throws here.
                        items.Add("费用合计", sumTotals.Sum(a => decimal.Parse(a)));
                    }
                }

            }
            else
            {
                items.Add("sum_qty", 0);
                items.Add("nqty", 0);
                items.Add("gift_qty", 0);
                items.Add("giftcosttotal", 0);
                items.Add("sum_discounttotal", 0);
                items.Add("sum_total", 0);
                items.Add("sum_taxtotal", 0);
                items.Add("taxge", 0);
                items.Add("sum_costtotal", 0);
                items.Add("sum_maoli", 0);
                items.Add("zeropriceqty", 0);
                items.Add("discountge", 0);
            }
        }

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // An empty feecolums value, or a list with any blank entry such as "a,,b", drops every
            // fee column.
            var feeNames = sumData.GetValue<string>("feecolums", "").Split(',');
            if (feeNames.Any(a => a == ""))
            {
                feeNames = new string[]{};
            }
            // One new entry is appended. Then every entry in the list, including any already
            // there, is named "Customer" and gets each fee name as a caption, with its lowercase
            // form as the data field; for example, "Freight" maps to field "freight".
            list.Add(new ColumnExpandInfo());
            foreach (var expand in list)
            {
                expand.Name = "Customer";
                foreach (var sttype in feeNames)
                {
                    expand.Captions.Add(sttype);
                    expand.DataFields.Add(sttype.ToLower());
                }
            }
        }
    }
}
