/*
 * Runs a paged, two-dimensional sales detail report through the stored procedure
 * GP_Sale_MultiReport_Detail. Query turns the current page into page number and size, reads back
 * row counts, decimal totals and comma-separated fee strings as output parameters, and caches them
 * in the shared sumData. DoSum, AddSummaryItems and ExpandColumns all read that cache rather than
 * querying again, so Query must run first. When a page returns no rows the cache stays empty,
 * which yields zero summaries and no fee columns.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;  
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Sale.MultiDetail
{
    [Serializable]
    public class MultiDetailDataProvider : ReportSpDataSource<MultiDetailPageParams>, IPagerDataColumnExpands
    {
        public MultiDetailDataProvider(MultiDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            this.IsFirstSkipQuery = false;
        }
        /// <summary>
        /// Only these five fields are copied from the argument. The dates, IDs and dimensions read
        /// by Query come from queryParams as it already stands.
        /// </summary>
        public override void SetQueryParams(MultiDetailPageParams argument)
        {
            queryParams.IsPass = argument.IsPass;
            queryParams.IsDraft = argument.IsDraft;
            queryParams.ChkRed = argument.ChkRed;
            queryParams.Billtype = argument.Billtype;
            queryParams.PBUserCode = argument.PBUserCode;
        }
        /// <summary>
        /// first is the zero-based index of the first row wanted and count is the page size. The
        /// stored procedure pages on the server and returns the detail rows plus a separate sum
        /// table.
        /// </summary>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters dp = new SqlDbParameters();

            dp.Add("@datBeginDate", queryParams.StartDate);
            dp.Add("@datEndDate", queryParams.EndDate);
            dp.Add("@strPCTypeID", queryParams.PCTypeID);
            dp.Add("@strPTypeID", queryParams.PTypeID);
            dp.Add("@@strBrandID", queryParams.BrandID);
            dp.Add("@strPBUserCode", queryParams.PBUserCode);
            dp.Add("@intIfService", queryParams.Ptypeproperty);
            dp.Add("@ispass", queryParams.IsPass);
            dp.Add("@intIncludeDraft", queryParams.IsDraft);
            dp.Add("@strDealBTypeID", queryParams.DealBTypeID);
            dp.Add("@strETypeID", queryParams.ETypeID);
            dp.Add("@strKTypeID", queryParams.KTypeID);
            dp.Add("@strDTypeID", queryParams.DTypeID);
            dp.Add("@strARTypeID", queryParams.ARTypeID);
            dp.Add("@intItemID", queryParams.ItemID);
            dp.Add("@strBillType", queryParams.Billtype);
            dp.Add("@strExplain", queryParams.Explain);
            dp.Add("@strComment", queryParams.Comment);
            dp.Add("@intIfSaleZero", 0);
            dp.Add("@intDimension1", queryParams.Dimension1);
            dp.Add("@intLevel1", queryParams.Level1);
            dp.Add("@intDimension2", queryParams.Dimension2);
            dp.Add("@intLevel2", queryParams.Level2);

            dp.Add("@intRedWord", queryParams.ChkRed);

            // The operator comes from the session rather than from the page parameters.
            dp.Add("@strOPID", SessionManager.EID);

            dp.Add("@strOrder", string.Empty);
            // This guards the division below, because dividing a decimal by zero throws.
            if (count == 0)
                count = 1;
            // Converts the row offset into a one-based page number. With first=40 and count=20 the
            // result is ceil(41/20)=ceil(2.05)=3, and with first=19 it is ceil(20/20)=1.
            dp.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));

            dp.Add("@intPageSize", count);

            //output param
            dp.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            //output param
            dp.Add("@intPageCount", 0, DbType.Int32, ParameterDirection.Output);
            //output param
            dp.Add("@decQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decMQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decFloatQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decNTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decNDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decNTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decNDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decNTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decCostTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            //output param
            dp.Add("@decGrossfit", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

            //output param
            dp.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            // The two strings below are parallel comma-separated lists of fee names and their
            // totals, which AddSummaryItems splits and pairs by position.
            dp.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            dp.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);

            DataTable[] tables;
            DataTable data, sum;
            // The context is resolved from the container with an empty key and disposed before the
            // tables are used. The returned tables and the output values are read afterwards.
            using (IDbContext dc = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                //call sp
                tables = dc.ExecuteProcedureEx("GP_Sale_MultiReport_Detail", dp);
            }
            // Assumes the procedure returns at least two result sets: detail rows first, then the
            // sum table.
            data = tables[0];
            sum = tables[1];
            // Clearing first keeps totals from a previous page or filter from surviving. An empty
            // result leaves sumData empty for the methods that read it later.
            sumData.Clear();
            if (data.Rows.Count > 0)
            {
                //return SP total
                sumData.Add("RowCount", dp.Get<int>("@intRowCount"));
                sumData.Add("Qty", dp.Get<decimal>("@decQty"));
                sumData.Add("MQty", dp.Get<decimal>("@decMQty"));
                sumData.Add("FloatQty", dp.Get<decimal>("@decFloatQty"));
                sumData.Add("Total", dp.Get<decimal>("@decTotal"));
                sumData.Add("NTotal", dp.Get<decimal>("@decNTotal"));
                sumData.Add("DiscountTotal", dp.Get<decimal>("@decDiscountTotal"));
                sumData.Add("NDiscountTotal", dp.Get<decimal>("@decNDiscountTotal"));
                sumData.Add("TaxTotal", dp.Get<decimal>("@decTaxTotal"));
                sumData.Add("NTaxTotal", dp.Get<decimal>("@decNTaxTotal"));
                sumData.Add("DiscountedTotal", dp.Get<decimal>("@decDiscountedTotal"));
                sumData.Add("NDiscountedTotal", dp.Get<decimal>("@decNDiscountedTotal"));
                sumData.Add("TaxedTotal", dp.Get<decimal>("@decTaxedTotal"));
                sumData.Add("NTaxedTotal", dp.Get<decimal>("@decNTaxedTotal"));
                sumData.Add("CostTotal", dp.Get<decimal>("@decCostTotal"));
                sumData.Add("Grossfit", dp.Get<decimal>("@decGrossfit"));
                sumData.Add("feecolums", dp.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", dp.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", dp.Get<string>("@sumnamestr"));
                // Merges the separate sum table into the same cache after the output-parameter
                // totals.
                base.SumDataAdd(sumData, sum, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            // The item count is set from the output parameter even when no rows came back.
            SetItemCount(dp.Get<int>("@intRowCount"));
            return data;
        }

        /// <summary>
        /// Returns the cache filled by Query without another database call. itemCount falls back to
        /// 0 when RowCount was never stored because the page was empty.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = sumData.GetValue("RowCount", 0);
            return sumData;
        }

        /// <summary>
        /// An empty cache means the last query returned no rows, and then every standard total is
        /// reported as 0.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                //add permission check
                if (SessionManager.EID != 2)
                {
                    if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                    {
                        items.Add("costtotal", "****");
                        items.Add("grossfit", "****");
                    }
                    else
                    {
                        items.Add("costtotal", sumData["CostTotal"]);
                        items.Add("grossfit", sumData["Grossfit"]);
                    }
                }
                else
                {
                    items.Add("costtotal", sumData["CostTotal"]);
                    items.Add("grossfit", sumData["Grossfit"]);
                }

                items.Add("qty", sumData["Qty"]);
                items.Add("mqty", sumData["MQty"]);
                items.Add("floatqty", sumData["FloatQty"]);
                items.Add("total", sumData["Total"]);
                items.Add("ntotal", sumData["NTotal"]);
                items.Add("discounttotal", sumData["DiscountTotal"]);
                items.Add("ndiscounttotal", sumData["NDiscountTotal"]);
                items.Add("taxtotal", sumData["TaxTotal"]);
                items.Add("ntaxtotal", sumData["NTaxTotal"]);
                items.Add("discountedtotal", sumData["DiscountedTotal"]);
                items.Add("ndiscountedtotal", sumData["NDiscountedTotal"]);
                items.Add("taxedtotal", sumData["TaxedTotal"]);
                items.Add("ntaxedtotal", sumData["NTaxedTotal"]);

                // Splitting an empty string gives one empty entry, so the extra fee items are
                // added only when at least one name is non-empty.
                string[] sumColumns = sumData.GetValue<string>("sumnamestr", "").Split(new char[] { ',' });
                if (sumColumns.Any(a => a != ""))
                {
                    string[] sumresults = sumData.GetValue<string>("sumtotalstr", "").Split(new char[] { ',' });
                    // Names and values are paired by position. For example, names "A,B" with
                    // values "1.5,2" add A=1.5 and B=2, and the extra 费用合计 item below gets 3.5.
                    for (int i = 0; i < sumColumns.Length; i++)
                    {
                        items.Add(sumColumns[i], sumresults[i]);
                    }
                    if (sumresults.Length > 0)
                        items.Add("费用合计", sumresults.Sum(a => { return Decimal.Parse(a); }));
                }

                // Base items are appended after the fixed and fee entries.
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                // In the empty case no fee-name items are added and no base items are appended.
                items.Add("qty", 0);
                items.Add("mqty", 0);
                items.Add("floatqty", 0);
                items.Add("total", 0);
                items.Add("ntotal", 0);
                items.Add("discounttotal", 0);
                items.Add("ndiscounttotal", 0);
                items.Add("taxtotal", 0);
                items.Add("ntaxtotal", 0);
                items.Add("discountedtotal", 0);
                items.Add("ndiscountedtotal", 0);
                items.Add("taxedtotal", 0);
                items.Add("ntaxedtotal", 0);
                items.Add("costtotal", 0);
                items.Add("grossfit", 0);
            }
        }

        /// <summary>
        /// Reads the fee column names cached by the last Query, so it only produces columns after a
        /// query with rows.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            string[] sumColumns = sumData.GetValue("feecolums", "").Split(new char[] { ',' });

            // An empty name drops the whole list, which covers an empty feecolums string. A string
            // like "A,,B" also yields no columns.
            if (sumColumns.Any(a => a == ""))
                sumColumns = new string[] { };

            // One entry is appended. The loop then renames every entry in the list, including any
            // already present, and gives each the same fee columns.
            list.Add(new ColumnExpandInfo());

            foreach (ColumnExpandInfo item in list)
            {
                item.Name = "Customer";
                foreach (string si in sumColumns)
                {
                    // The caption keeps the fee name as returned, while the data field is its
                    // lower-case form. For example, "Freight" becomes caption "Freight" and field
                    // "freight".
                    item.Captions.Add(si);
                    item.DataFields.Add(si.ToLower());
                }
            }
        }
        public override string reportName()
        {
            return "销售二维表明细账本";
        }

    }
}
