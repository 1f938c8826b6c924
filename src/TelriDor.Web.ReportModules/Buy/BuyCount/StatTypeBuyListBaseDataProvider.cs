/*
 * Runs the tree-form purchase statistics query through the stored procedure
 * Web_StatTypeBuyListQuery and returns one page of rows, paged by page number and page size. The
 * same call fills output parameters with the row count, quantity and amount totals, and
 * comma-separated fee names, values and column names. Query copies these into the shared sumData.
 * DoSum, AddSummaryItems and ExpandColumns read sumData afterwards, so they reflect the last Query
 * call: the summary totals, per-fee totals with their sum, and extra grid columns for each fee
 * column name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using Math = System.Math;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.BuyCount
{
    /// <summary>
    /// 树形结构的进货统计（分商品或者单位统计）
    /// </summary>
    [Serializable]
    public class StatTypeBuyListBaseDataProvider : SpDataProviderBase<StatTypeBuyListBasePageParam>, IPagerDataColumnExpands
    {
        public StatTypeBuyListBaseDataProvider(StatTypeBuyListBasePageParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(StatTypeBuyListBasePageParam argument)
        {
            // Query reads every filter from queryParams, so the argument stored here is what gets
            // sent to the procedure.
            this.queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            var inParam = new SqlDbParameters();
            // Filters go to the procedure unchanged; the operator is always the session EID, never
            // a page parameter.
            inParam.Add("@chvOperatorID", SessionManager.EID);
            inParam.Add("@chrInputType", queryParams.InputType);
            inParam.Add("@chvStartDate", queryParams.StartDate);
            inParam.Add("@chvEndDate", queryParams.EndDate);
            inParam.Add("@parid", queryParams.Parid);
            inParam.Add("@chvPID", queryParams.Pid);
            inParam.Add("@chvBID", queryParams.Bid);
            inParam.Add("@chvEID", queryParams.Eid);
            inParam.Add("@chvKID", queryParams.Kid);
            inParam.Add("@arid", queryParams.ARID);
            inParam.Add("@chvComment", queryParams.Comment);
            inParam.Add("@chvExplain", queryParams.Explain);
            inParam.Add("@chvBilltype", queryParams.Billtype);
            inParam.Add("@chvDID", queryParams.Did);
            inParam.Add("@chvSID", queryParams.Sid);
            inParam.Add("@unitconvert", queryParams.Unitconvert);
            inParam.Add("@chvDealBID", queryParams.Dealbid);
            inParam.Add("@StockTypeIds", queryParams.StockTypeIds);
            inParam.Add("@pCID", queryParams.Pcid);
            inParam.Add("@chkxs", queryParams.ChkXs);
            inParam.Add("@ispass", queryParams.IsPass);
            inParam.Add("@isdraft", queryParams.IsDraft);
            inParam.Add("@brandid", queryParams.BrandId);
            // A null OrderBy is sent as an empty string instead of null.
            inParam.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // A zero page size becomes 1 so that the page-number division below never divides by
            // zero.
            if (count == 0)
            {
                count = 1;
            }

            // first is treated as a zero-based row offset and turned into a one-based page number:
            // first 20 with count 10 gives ceiling(21/10) = 3, and first 0 gives page 1.
            inParam.Add("@intPageNo", Math.Ceiling((first + 1) / (decimal)count));
            inParam.Add("@intPageSize", count);
            // These output parameters start at 0 or an empty string; the procedure fills them, and
            // they are read back once the connection is closed.
            inParam.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            inParam.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@nqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@gift_qty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@sum_discounttotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@sum_taxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@taxge", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@zeropriceqty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@discountge", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            inParam.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            inParam.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            inParam.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);

            DataTable dt;
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = conn.QueryDataTable("Web_StatTypeBuyListQuery", inParam, null, 120, System.Data.CommandType.StoredProcedure);
            }
            // sumData is cleared first so totals from an earlier query never leak in. It is
            // refilled only when this page has rows, so an empty result leaves it empty and
            // AddSummaryItems then reports zeros.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", inParam.Get<int>("@intRowCount"));
                sumData.Add("sum_qty", inParam.Get<decimal>("@sum_qty"));
                sumData.Add("nqty", inParam.Get<decimal>("@nqty"));
                sumData.Add("gift_qty", inParam.Get<decimal>("@gift_qty"));
                sumData.Add("sum_discounttotal", inParam.Get<decimal>("@sum_discounttotal"));
                sumData.Add("sum_total", inParam.Get<decimal>("@sum_total"));
                sumData.Add("sum_taxtotal", inParam.Get<decimal>("@sum_taxtotal"));
                sumData.Add("taxge", inParam.Get<decimal>("@taxge"));
                sumData.Add("zeropriceqty", inParam.Get<decimal>("@zeropriceqty"));
                sumData.Add("discountge", inParam.Get<decimal>("@discountge"));
                sumData.Add("feecolums", inParam.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", inParam.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", inParam.Get<string>("@sumnamestr"));
            }
            // The item count is set from the output row count even when no rows came back.
            SetItemCount(inParam.Get<int>("@intRowCount"));
            return dt;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // An empty sumData gives an item count of 0 through the default value.
            itemCount = sumData.GetValue("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Stored totals mean Query found rows; otherwise every fixed total is reported as 0
            // and no fee items are added.
            if (sumData.Count > 0)
            {
                items.Add("sum_qty", sumData["sum_qty"]);
                items.Add("nqty", sumData["nqty"]);
                items.Add("gift_qty", sumData["gift_qty"]);
                items.Add("sum_discounttotal", sumData["sum_discounttotal"]);
                items.Add("sum_total", sumData["sum_total"]);
                items.Add("sum_taxtotal", sumData["sum_taxtotal"]);
                items.Add("taxge", sumData["taxge"]);
                items.Add("zeropriceqty", sumData["zeropriceqty"]);
                items.Add("discountge", sumData["discountge"]);
                // Fee names and values arrive as parallel comma-separated lists matched by
                // position: names "A,B" with totals "3.5,1.5" add A = 3.5, B = 1.5 and 费用合计 = 5.0.
                // An empty name string splits into one empty entry, so the whole block is skipped.
                var strings = sumData.GetValue("sumnamestr", "").Split(',');
                if (strings.Any(a => a != ""))
                {
                    var sumtotales = sumData.GetValue("sumtotalstr", "").Split(',');
                    for (int i = 0; i < strings.Length; i++)
                    {
                        items.Add(strings[i], sumtotales[i]);
                    }
                    if (sumtotales.Length > 0)
                        items.Add("费用合计", sumtotales.Sum(a => Decimal.Parse(a)));
                }
            }
            else
            {
                items.Add("sum_qty", 0);
                items.Add("nqty", 0);
                items.Add("gift_qty", 0);
                items.Add("sum_discounttotal", 0);
                items.Add("sum_total", 0);
                items.Add("sum_taxtotal", 0);
                items.Add("taxge", 0);
                items.Add("zeropriceqty", 0);
                items.Add("discountge", 0);
            }
        }

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // An empty feecolums splits into a single empty string, which the check below turns
            // into no names at all; any other empty entry also drops the whole list.
            var strings = sumData.GetValue("feecolums", "").Split(',');
            if (strings.Any(a => a == ""))
            {
                strings = new string[0];
            }
            // One new expand entry is appended. Then every entry in the list, including any that
            // were already there, is named "Customer" and gets each fee name as a caption and its
            // lower-case form as a data field.
            list.Add(new ColumnExpandInfo());

            foreach (var expandInfo in list)
            {
                expandInfo.Name = "Customer";
                foreach (var str in strings)
                {
                    expandInfo.Captions.Add(str);
                    expandInfo.DataFields.Add(str.ToLower());
                }
            }
        }
    }
}
