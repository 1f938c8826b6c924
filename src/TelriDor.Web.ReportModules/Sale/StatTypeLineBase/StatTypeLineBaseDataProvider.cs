/*
 * Runs a paged report query through the stored procedure Web_StatTypeLineQuery and turns its
 * output parameters into report totals and extra columns. Query sends the filter values from
 * StatTypeLineBasePagaParams along with the page number and page size. It then stores the totals
 * and the comma-separated fee strings that the procedure returns in the shared sumData. DoSum,
 * AddSummaryItems and ExpandColumns only read sumData, so they show real values only after Query
 * has run for the same filters. When a page comes back empty, sumData stays empty, and the summary
 * falls back to zeros with no fee columns.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Sale.StatTypeLineBase
{
    [Serializable]
    public class StatTypeLineBaseDataProvider : SpDataProviderBase<StatTypeLineBasePagaParams>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Uses the connection string of the current session and keeps the given filters through
        /// the base constructor; IsFirstSkipQuery is set to false here rather than left to the base
        /// default.
        /// </summary>
        public StatTypeLineBaseDataProvider(StatTypeLineBasePagaParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(StatTypeLineBasePagaParams argument)
        {
            queryParams = argument;
        }
        /// <summary>
        /// Works out the page from the row offset, runs the procedure, and fills sumData and the
        /// item count from the output parameters.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            // The creation end dates are moved one day later, so an end date of the 10th is sent
            // as the 11th; null dates stay null because of the ?. operator, and null text filters
            // become empty strings.
            var sqlParams = new SqlDbParameters()
                .Add("@chvOperatorID", SessionManager.EID)
                .Add("chkXs",queryParams.ChkXs)
                .Add("unitconvert", queryParams.Unitconvert)
                .Add("@inputType", queryParams.InputType)
                .Add("@startDate", queryParams.StartDate)
                .Add("@endDate", queryParams.EndDate)
                .Add("@parid", queryParams.Parid.AsEmptyIfNull())
                .Add("@pid", queryParams.Pid)
                .Add("@bid", queryParams.Bid)
                .Add("@dealbid", queryParams.Dealbid)
                .Add("@eid", queryParams.Eid)
                .Add("@kid", queryParams.Kid)
                .Add("@arid", queryParams.ARID)
                .Add("@userCode", queryParams.UserCode.AsEmptyIfNull())
                .Add("@fullName", queryParams.FullName.AsEmptyIfNull())
                .Add("@billType", queryParams.Billtype)
                .Add("@did", queryParams.Did)
                .Add("@sid", queryParams.Sid)
                .Add("@Explain", queryParams.Explain)
                .Add("@Comment", queryParams.Comment)
                .Add("@unitconvert", queryParams.Unitconvert)
                .Add("@pcid", queryParams.Pcid)
                .Add("@ispass", queryParams.IsPass)
                .Add("@isdraft",queryParams.IsDraft)
                .Add("@brandid",queryParams.BrandId)
                .Add("@createStarteDate", queryParams.CreateStartDate)
                .Add("@createEndDate", queryParams.CreateEndDate?.AddDays(1))
                .Add("@createBStarteDate", queryParams.CreateBStartDate)
                .Add("@createBEndDate", queryParams.CreateBEndDate?.AddDays(1))
                .Add("@OrderBy",queryParams.OrderBy.AsEmptyIfNull())
                .Add("@searchType", queryParams.searchType)
                .Add("@StockTypeIds", queryParams.StockTypeIds)
                ;
            // A page size of zero is raised to one, which keeps the page-number division below
            // from dividing by zero.
            if (count == 0)//为0时前台显示错误
            {
                count = 1;
            }
            // The page number is ceil((first + 1) / count); for example first = 40 and count = 20
            // gives ceil(41 / 20) = 3, and first = 0 always gives page 1.
            sqlParams.Add("@intPageNo",Math.Ceiling((decimal)(first+1)/count))
                .Add("@intPageSize", count)
                .Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output)
                .Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@nqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@gift_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@giftcosttotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@sum_discounttotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@sum_taxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@taxge", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@sum_costtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@sum_maoli", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@zeropriceqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@discountge", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8)
                .Add("@feecolums", "", DbType.String, ParameterDirection.Output)
                .Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output)
                .Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);


            DataTable dt;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The call is a stored procedure with a 3600 timeout, since the report can be
                // slow; the output parameters can be read from sqlParams only after it returns.
                dt = db.QueryDataTable("Web_StatTypeLineQuery", sqlParams, null, 3600, CommandType.StoredProcedure, true);
            }

            // Clearing first means totals from an earlier page or filter never carry over into
            // this result.
            sumData.Clear();
            // Totals are stored only when the page has rows, so an empty result leaves sumData
            // empty and AddSummaryItems takes its zero branch.
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", sqlParams.Get<int>("@intRowCount"));
                sumData.Add("sum_qty", sqlParams.Get<decimal>("@sum_qty"));
                sumData.Add("nqty", sqlParams.Get<decimal>("@nqty"));
                sumData.Add("gift_qty", sqlParams.Get<decimal>("@gift_qty"));
                sumData.Add("giftcosttotal", sqlParams.Get<decimal>("@giftcosttotal"));
                sumData.Add("sum_discounttotal", sqlParams.Get<decimal>("@sum_discounttotal"));
                sumData.Add("sum_total", sqlParams.Get<decimal>("@sum_total"));
                sumData.Add("sum_taxtotal", sqlParams.Get<decimal>("@sum_taxtotal"));
                sumData.Add("taxge", sqlParams.Get<decimal>("@taxge"));
                sumData.Add("sum_costtotal", sqlParams.Get<decimal>("@sum_costtotal"));
                sumData.Add("sum_maoli", sqlParams.Get<decimal>("@sum_maoli"));
                sumData.Add("zeropriceqty", sqlParams.Get<decimal>("@zeropriceqty"));
                sumData.Add("discountge", sqlParams.Get<decimal>("@discountge"));
                sumData.Add("feecolums", sqlParams.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", sqlParams.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", sqlParams.Get<string>("@sumnamestr"));
            }

            // The item count is set from the output row count even when no rows came back.
            SetItemCount(sqlParams.Get<int>("@intRowCount"));
            return dt;
        }

        /// <summary>
        /// Hands back the totals gathered by the last Query, with an item count of 0 when no
        /// RowCount was stored.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = sumData.GetValue("RowCount", 0);
            return sumData;
        }

        /// <summary>
        /// Adds the fixed totals, then one summary item for each fee name, paired by position with
        /// the matching fee total; for example names "A,B" and totals "1.5,2" give A = 1.5, B = 2
        /// and 费用合计 = 3.5.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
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
                // An empty name string splits into one empty entry, so this check skips the fee
                // items when the procedure returned no fee names.
                string[] cols = sumData.GetValue("sumnamestr", "").Split(',');
                if (cols.Any(a => a != ""))
                {
                    // The totals string must hold at least as many comma-separated entries as the
                    // names string, and each entry must parse as a decimal for the sum below.
                    string[] sums = sumData.GetValue("sumtotalstr", "").Split(',');
                    for (int i = 0; i < cols.Length; i++)
                    {
                        items.Add(cols[i], sums[i]);
                    }

                    if (sums.Length > 0)
                    {
                        items.Add("费用合计", sums.Sum(a => decimal.Parse(a)));
                    }
                }
            }
            else
            {
                // With no stored totals, each fixed total is still added as 0, so the summary
                // shows the same columns with zero values.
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
        /// <summary>
        /// Builds the extra report columns from the fee column names that the last Query saved.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var cols = sumData.GetValue("feecolums", "").Split(',');
            // An empty entry anywhere in the list, including the single entry from an empty
            // string, drops all fee columns.
            if (cols.Any(a => a == ""))
            {
                cols = new string[0];
            }
            // One new entry is added, and the loop then renames every entry in the list, including
            // any that were already there, and gives each one all the fee columns.
            list.Add(new ColumnExpandInfo());
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (string col in cols)
                {
                    item.Captions.Add(col);
                    // Data fields are the lower-case form of each fee name, while the captions
                    // keep the original case.
                    item.DataFields.Add(col.ToLower());
                }
            }
        }
    }
}
