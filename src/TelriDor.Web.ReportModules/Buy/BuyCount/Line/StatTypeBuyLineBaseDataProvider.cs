/*
 * Carries a report's filter parameters and pages the results of the Web_StatTypeBuyLineQuery
 * stored procedure. Each Query call sends every filter plus a page number and page size. It
 * returns that page's rows, and the procedure's output parameters supply the total row count, the
 * totals and comma-separated fee column lists. Those outputs are kept in sumData, which DoSum,
 * AddSummaryItems and ExpandColumns read afterwards. Those three therefore reflect only the most
 * recent Query, and they are empty until one has run.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using JalviTec.ORM;

using TelriDor;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.BuyCount.Line
{
    /// <summary>
    /// Most string filters default to "" and reach the procedure as empty strings. InputType,
    /// dates, Parid, UserCode, FullName and StockTypeIds have no default and may be null. Of these,
    /// only Parid (and the inherited OrderBy) are converted to "" before sending. IsPass defaults
    /// to 1.
    /// </summary>
    [Serializable]
    public class StatTypeBuyLineBasePageParam : PageBaseParams
    {
        public int ChkXs { get; set; }
        public string InputType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Pid { get; set; } = "";
        public string Bid { get; set; } = "";
        public string Dealbid { get; set; } = "";
        public string Parid { get; set; }
        public string Eid { get; set; } = "";
        public string Kid { get; set; } = "";
        public string ARID { get; set; } = "";
        public string ARFullName { get; set; } = "";
        public string Billtype { get; set; } = "";
        public string Did { get; set; } = "";
        public string Sid { get; set; } = "";
        public string Explain { get; set; } = "";
        public int Unitconvert { get; set; }
        public string Comment { get; set; } = "";
        public string Pcid { get; set; } = "";
        public int Ptypeproperty { get; set; }
        public int IsDraft { get; set; }
        public int IsPass { get; set; } = 1;
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string BrandId { get; set; } = "";
        public string StockTypeIds { get; set; }
        
    }

    [Serializable]
    public class StatTypeBuyLineBaseDataProvider : SpDataProviderBase<StatTypeBuyLineBasePageParam>, IPagerDataColumnExpands
    {
        public StatTypeBuyLineBaseDataProvider(StatTypeBuyLineBasePageParam param)
            : base(DbConnection.ConnectionUtils.GetSessionConnectionString, param, true)
        {
            IsFirstSkipQuery = false;
        }

        public override void SetQueryParams(StatTypeBuyLineBasePageParam argument)
        {
            // The whole parameter object is replaced; Query reads queryParams when it runs, so
            // later changes take effect on the next page fetch.
            this.queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            parameters.Add("@chvOperatorID", SessionManager.EID);
            parameters.Add("@chrInputtype", queryParams.InputType);
            parameters.Add("@chvStartDate", queryParams.StartDate);
            parameters.Add("@chvEndDate", queryParams.EndDate);
            parameters.Add("@chvPId", queryParams.Pid);
            parameters.Add("@chvBId", queryParams.Bid);
            parameters.Add("@chvEId", queryParams.Eid);
            parameters.Add("@chvKId", queryParams.Kid);
            parameters.Add("@arid", queryParams.ARID);
            parameters.Add("@chvExplain", queryParams.Explain);
            parameters.Add("@chvBilltype", queryParams.Billtype);
            parameters.Add("@chvDid", queryParams.Did);
            parameters.Add("@chvSid", queryParams.Sid);
            parameters.Add("@unitconvert", queryParams.Unitconvert);
            parameters.Add("@chvDealBId", queryParams.Dealbid);
            parameters.Add("@chvUserCode", queryParams.UserCode);
            parameters.Add("@chvFullName", queryParams.FullName);
            parameters.Add("@PCId", queryParams.Pcid);
            parameters.Add("@chkxs", queryParams.ChkXs);
            parameters.Add("@ispass", queryParams.IsPass);
            parameters.Add("@isdraft", queryParams.IsDraft);
            parameters.Add("@chvComment", queryParams.Comment);
            parameters.Add("@parid", queryParams.Parid.AsEmptyIfNull());
            parameters.Add("@brandid", queryParams.BrandId);
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds);

            // A page size of zero would divide by zero in the page number below, so it becomes 1.
            if (count == 0)
                count = 1;

            // The zero-based row offset becomes a one-based page number. For example, with count
            // 20: first 0 gives ceil(1/20)=1, first 20 gives ceil(21/20)=2, and first 40 gives 3.
            // An offset that is not a multiple of count, such as first 10, rounds up to page 1.
            parameters.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            parameters.Add("@intPageSize", count);
            // These output parameters return the overall row count and the totals across all
            // pages. The decimals use precision 28 and scale 8.
            parameters.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output, null, null, null);
            parameters.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@nqty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@gift_qty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@sum_discounttotal", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@sum_taxtotal", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@taxge", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@zeropriceqty", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            parameters.Add("@discountge", 0, DbType.Decimal, ParameterDirection.Output, null, (byte)28, (byte)8);
            // The string outputs are comma-separated lists: feecolums holds extra column names,
            // while sumnamestr and sumtotalstr are parallel lists of total names and values.
            parameters.Add("@feecolums", "", DbType.String, ParameterDirection.Output, null, null, null);
            parameters.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output, null, null, null);
            parameters.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output, null, null, null);

            DataTable dt;
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                dt = db.QueryDataTable("Web_StatTypeBuyLineQuery", parameters, null, 120, CommandType.StoredProcedure, true);
            }

            // Clearing first drops totals from an earlier page or filter. If no rows come back,
            // sumData stays empty, so AddSummaryItems writes zeros and ExpandColumns adds no fee
            // columns.
            sumData.Clear();

            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", parameters.Get<int>("@intRowCount"));
                sumData.Add("sum_qty", parameters.Get<decimal>("@sum_qty"));
                sumData.Add("nqty", parameters.Get<decimal>("@nqty"));
                sumData.Add("gift_qty", parameters.Get<decimal>("@gift_qty"));
                sumData.Add("sum_discounttotal", parameters.Get<decimal>("@sum_discounttotal"));
                sumData.Add("sum_total", parameters.Get<decimal>("@sum_total"));
                sumData.Add("sum_taxtotal", parameters.Get<decimal>("@sum_taxtotal"));
                sumData.Add("taxge", parameters.Get<decimal>("@taxge"));
                sumData.Add("zeropriceqty", parameters.Get<decimal>("@zeropriceqty"));
                sumData.Add("discountge", parameters.Get<decimal>("@discountge"));
                sumData.Add("feecolums", parameters.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", parameters.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", parameters.Get<string>("@sumnamestr"));
            }

            // The item count comes from the output parameter whether or not this page had rows.
            SetItemCount(parameters.Get<int>("@intRowCount"));

            return dt;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // RowCount falls back to 0 when the last Query returned no rows and sumData was left
            // empty.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {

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

                // Splitting "" gives a single empty entry, so the Any test skips the fee totals
                // when the procedure returned no names.
                var sumnamestrList = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (sumnamestrList.Any(a => a != ""))
                {
                    var sumtotalstrList = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    // Names and values are paired by position, so both strings must list the same
                    // number of entries in the same order.
                    for (int i = 0; i < sumnamestrList.Length; i++)
                    {
                        items.Add(sumnamestrList[i], sumtotalstrList[i]);
                    }
                    // The grand total parses every value with decimal.Parse and adds them. For
                    // example, "12.5,7.5" adds an item of 20.
                    if(sumtotalstrList.Length!=0)
                        items.Add("费用合计", sumtotalstrList.Sum(a => decimal.Parse(a)));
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
            // A single empty entry anywhere drops all fee columns. For example, both "" and "a,,b"
            // give none, while "FeeA,FeeB" gives two.
            string[] strlist = sumData.GetValue<string>("feecolums", "").Split(',');
            if (strlist.Any(a => a == ""))
            {
                strlist = new string[0];
            }
            // One new entry is appended, and the loop then fills every entry in the list,
            // including any already present. Each gets the name "Customer", the captions as
            // returned and lower-cased data fields, so "FeeA" maps to field "feea".
            list.Add(new ColumnExpandInfo());
            foreach (ColumnExpandInfo c in list)
            {
                c.Name = "Customer";

                foreach (string s in strlist)
                {
                    c.Captions.Add(s);
                    c.DataFields.Add(s.ToLower());
                }
               
            }
        }
    }

}
