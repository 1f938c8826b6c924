/*
 * Runs one paged stored procedure for a sales profit report and caches its totals for later calls.
 * Query builds the parameters from the current params object and the session operator ID, then
 * calls the procedure. It returns the first result table as the page rows and stores the output
 * totals and fee strings in sumData. DoSum, AddSummaryItems and ExpandColumns read only that
 * cache, so they reflect the last filter only after Query has run.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System.Linq;

namespace TelriDor.Web.ReportModules.Sale.BillStatisticalProfit
{
    [Serializable]
    public class BillStatisticalProfitDataProvider : ReportSpDataSource<BillStatisticalProfitPageParams>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Hands the base the session connection string getter and the initial filter values.
        /// </summary>
        public BillStatisticalProfitDataProvider(BillStatisticalProfitPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        /// <summary>
        /// Swaps the whole params object; the next Query reads the new values, and earlier sumData
        /// stays until that query clears it.
        /// </summary>
        public override void SetQueryParams(BillStatisticalProfitPageParams argument)
        {
            queryParams = argument;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@chvOperatorID", SessionManager.EID);
            sqlParams.Add("@startdate", queryParams.StartDate);
            sqlParams.Add("@enddate", queryParams.EndDate);
            sqlParams.Add("@bid", queryParams.Bid);
            sqlParams.Add("@dealbid", queryParams.Dealbid);
            sqlParams.Add("@eid", queryParams.Eid);
            sqlParams.Add("@maker", queryParams.Maker);
            sqlParams.Add("@kid", queryParams.Kid);
            sqlParams.Add("@billtype", queryParams.Billtype);
            sqlParams.Add("@did", queryParams.Did);
            sqlParams.Add("@arid", queryParams.ARID);
            sqlParams.Add("@sid", queryParams.Sid);
            sqlParams.Add("@billcode", queryParams.BillCode);
            sqlParams.Add("@explain", queryParams.Explain);
            sqlParams.Add("@comment", queryParams.Comment);
            sqlParams.Add("@cid", queryParams.Cid);
            sqlParams.Add("@diyconditon", queryParams.DiyConditon);
            sqlParams.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());

            // A page size of zero is forced to 1 so the page-number division below cannot divide
            // by zero.
            if (count == 0)
            {
                count = 1;
            }
            // Turns the start row offset into a 1-based page number; the decimal cast keeps the
            // fraction so Ceiling can round up. For example, first=40 and count=20 give
            // 41/20=2.05, so page 3; first=0 gives page 1.
            sqlParams.Add("@intPageNo", Math.Ceiling(((decimal)first + 1) / count));
            sqlParams.Add("@intPageSize", count);

            // Output values that the procedure fills in: the row count across all pages and
            // decimal totals for the whole filter, not just this page; each is read back into
            // sumData after the call.
            sqlParams.Add("@intRowCount", 0, System.Data.DbType.Int32, System.Data.ParameterDirection.Output);
            sqlParams.Add("@qty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@munitqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@nqty", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@total", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@ntotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@discounttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@ndiscounttotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@taxtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@ntaxtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);

            sqlParams.Add("@discountge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@ndiscountge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@taxge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@ntaxge", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);

            
            sqlParams.Add("@costtotal", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@preferencemoney", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@npreferencemoney", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);
            sqlParams.Add("@maoli", 0, System.Data.DbType.Decimal, System.Data.ParameterDirection.Output, null, 28, 8);

            //费用
            sqlParams.Add("@feecolums", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            // sumnamestr and sumtotalstr come back as parallel comma-separated lists of fee names
            // and fee totals, matched by position in AddSummaryItems; feecolums drives
            // ExpandColumns.
            sqlParams.Add("@sumtotalstr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);
            sqlParams.Add("@sumnamestr", "", System.Data.DbType.String, System.Data.ParameterDirection.Output);


            System.Data.DataTable[] retTables;
            // The context is disposed before the tables and output values are read, and the code
            // reads those values only after the call returns.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                retTables = db.ExecuteProcedureEx("Web_BillStatisticalProfitQuery", sqlParams, null, 120, System.Data.CommandType.StoredProcedure, true);
            }

            // Query expects at least two result tables: the page rows, then a table passed on to
            // SumDataAdd.
            var retTable = retTables[0];
            var statTable = retTables[1];
            // Clearing first keeps totals from an earlier filter from surviving; when the page has
            // no rows, sumData stays empty.
            sumData.Clear();
            if (retTable.Rows.Count > 0)
            {
                sumData.Add("RowCount", sqlParams.Get<int>("@intRowCount"));
                sumData.Add("qty", sqlParams.Get<decimal>("@qty"));
                sumData.Add("munitqty", sqlParams.Get<decimal>("@munitqty"));
                sumData.Add("nqty", sqlParams.Get<decimal>("@nqty"));
                sumData.Add("total", sqlParams.Get<decimal>("@total"));
                sumData.Add("ntotal", sqlParams.Get<decimal>("@ntotal"));
                sumData.Add("discounttotal", sqlParams.Get<decimal>("@discounttotal"));
                sumData.Add("ndiscounttotal", sqlParams.Get<decimal>("@ndiscounttotal"));
                sumData.Add("taxtotal", sqlParams.Get<decimal>("@taxtotal"));
                sumData.Add("ntaxtotal", sqlParams.Get<decimal>("@ntaxtotal"));
                sumData.Add("discountge", sqlParams.Get<decimal>("@discountge"));
                sumData.Add("ndiscountge", sqlParams.Get<decimal>("@ndiscountge"));
                sumData.Add("taxge", sqlParams.Get<decimal>("@taxge"));
                sumData.Add("ntaxge", sqlParams.Get<decimal>("@ntaxge"));
                sumData.Add("costtotal", sqlParams.Get<decimal>("@costtotal"));
                sumData.Add("preferencemoney", sqlParams.Get<decimal>("@preferencemoney"));
                sumData.Add("npreferencemoney", sqlParams.Get<decimal>("@npreferencemoney"));
                sumData.Add("maoli", sqlParams.Get<decimal>("@maoli"));

                sumData.Add("feecolums", sqlParams.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", sqlParams.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", sqlParams.Get<string>("@sumnamestr"));

                SumDataAdd(sumData, statTable, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            // The item count is set from the output value even when the page is empty, so paging
            // still gets the procedure's total.
            SetItemCount(sqlParams.Get<int>("@intRowCount"));
            return retTable;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Falls back to 0 when the last Query cached nothing.
            itemCount = sumData.GetValue("RowCount", default(int));

            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // A non-empty cache means the last Query returned rows; otherwise every fixed key is
            // still emitted as zero.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("munitqty", sumData["munitqty"]);
                items.Add("nqty", sumData["nqty"]);
                items.Add("total", sumData["total"]);
                items.Add("ntotal", sumData["ntotal"]);
                items.Add("discounttotal", sumData["discounttotal"]);
                items.Add("ndiscounttotal", sumData["ndiscounttotal"]);
                items.Add("taxtotal", sumData["taxtotal"]);
                items.Add("ntaxtotal", sumData["ntaxtotal"]);
                items.Add("discountge", sumData["discountge"]);
                items.Add("ndiscountge", sumData["ndiscountge"]);
                items.Add("taxge", sumData["taxge"]);
                items.Add("ntaxge", sumData["ntaxge"]);
                items.Add("costtotal", sumData["costtotal"]);
                items.Add("preferencemoney", sumData["preferencemoney"]);
                items.Add("npreferencemoney", sumData["npreferencemoney"]);
                items.Add("maoli", sumData["maoli"]);

                //费用合计
                var sumnamestr = sumData.GetValue<string>("sumnamestr", "").Split(',');
                // Splitting an empty string yields one empty entry, so this test skips fee items
                // when the procedure returned no fee names.
                if (sumnamestr.Any(a => a != ""))
                {
                    // Totals are indexed by the same position as names, so both lists must have
                    // matching counts and order. For example, names "A,B" with totals "10,5" add
                    // A=10, B=5 and a fee total of 15.
                    var sumtotalstr = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (int i = 0; i < sumnamestr.Length; i++)
                    {
                        items.Add(sumnamestr[i], sumtotalstr[i]);
                    }
                    if (sumtotalstr.Length > 0)
                    {
                        // Each total is parsed with decimal.Parse, so an empty or non-numeric
                        // entry throws a FormatException here.
                        items.Add("费用合计", sumtotalstr.Sum(a => decimal.Parse(a)));
                    }
                }

                // Adds the base class's extra summary items after the fixed and fee items, using
                // the same flags and custom-text setting as SumDataAdd.
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);

            }
            else
            {
                items.Add("qty", 0);
                items.Add("munitqty", 0);
                items.Add("nqty", 0);
                items.Add("total", 0);
                items.Add("ntotal", 0);
                items.Add("discounttotal", 0);
                items.Add("ndiscounttotal", 0);
                items.Add("taxtotal", 0);
                items.Add("ntaxtotal", 0);

                items.Add("discountge", 0);
                items.Add("ndiscountge", 0);
                items.Add("taxge", 0);
                items.Add("ntaxge", 0);

                
                items.Add("costtotal", 0);
                items.Add("preferencemoney", 0);
                items.Add("npreferencemoney", 0);
                items.Add("maoli", 0);

            }
        }

        /// <summary>
        /// Reads fee names from the cache, so it depends on a prior Query. If any entry is empty,
        /// all are dropped. For example, "A,,B" gives no fee columns, and so does an empty string.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var feecolums = sumData.GetValue<string>("feecolums", "").Split(',');
            if (feecolums.Any(a => a == ""))
            {
                feecolums = new string[] { };
            }
            // One new entry is appended, and the loop then renames every entry in the list to
            // "Customer" and adds the fee columns to it, including any entries that were already
            // there.
            list.Add(new ColumnExpandInfo());
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (string col in feecolums)
                {
                    item.Captions.Add(col);
                    // The data field is the caption in lower case; for example, "FeeA" binds to
                    // "feea".
                    item.DataFields.Add(col.ToLower());
                }
            }
        }

        public override string reportName()
        {
            return "整单销售毛利统计";
        }

    }
}
