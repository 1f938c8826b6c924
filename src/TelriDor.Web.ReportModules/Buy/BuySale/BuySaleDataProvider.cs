/*
 * Runs one page of a purchase-and-sale report through the stored procedure GP_Buy_ProviderSaleInfo
 * and keeps the procedure's totals for later use. Query sends the filters from queryParams, the
 * session's EID and a page number worked out from a row offset. When rows come back, it copies the
 * output parameters into the shared sumData hash: the row count, the buy and sale totals, gross
 * profit and comma-separated fee strings. DoSum, AddSummaryItems and ExpandColumns all read that
 * hash, so they only show real values after Query has run for the current filters.
 */
#region

using System;
using System.Data;
using System.IO;
using System.Linq;
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

#endregion

namespace TelriDor.Web.ReportModules.Buy.BuySale
{
    [Serializable]
    public class BuySaleDataProvider
        :SpDataProviderBase<BuySalePageParams>,IPagerDataColumnExpands
    {
        public BuySaleDataProvider(BuySalePageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            IsFirstSkipQuery = true;
        }

        /// <summary>
        /// Replaces the whole parameter object. Query reads queryParams on every call, so a change
        /// here takes effect on the next page load.
        /// </summary>
        public override void SetQueryParams(BuySalePageParams argument)
        {
            queryParams = argument;
        }
        protected override DataTable Query(int first, int count)
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@datBeginDate", queryParams.StartDate);
            parameters.Add("@datEndDate", queryParams.EndDate);

            parameters.Add("@strPCTypeID", queryParams.PCTypeID);
            parameters.Add("@strPTypeID", queryParams.PTypeID);
            parameters.Add("@strBrandID", queryParams.BrandID);
            parameters.Add("@StockTypeIds", queryParams.StockTypeIds);
            parameters.Add("@ispass", queryParams.IsPass);
            parameters.Add("@intIncludeDraft", queryParams.IsDraft);
            parameters.Add("@strDealBTypeID", queryParams.DealBTypeID);

            //获取用户ID及单据分析人员  

            parameters.Add("@strOPID", (int)SessionManager.EID);

            parameters.Add("@strOrder", string.Empty);
            //分页
            if (count == 0)
            {
                // A page size of zero is raised to 1 so the page-number division below cannot
                // divide by zero.
                count = 1;
            }
            // Turns the zero-based row offset into a one-based page number, rounding up. For
            // example, first=0 and count=20 gives ceiling(1/20)=1, and first=40 and count=20 gives
            // ceiling(41/20)=3, which is rows 41 to 60.
            parameters.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));
            parameters.Add("@intPageSize", count);

            // These output parameters are filled by the procedure and read back after the
            // DataTable has been loaded.
            parameters.Add("@intRowCount", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            parameters.Add("@intPageCount", 0, System.Data.DbType.Int32, ParameterDirection.Output);
            //计算汇总
            parameters.Add("@decBuyQty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            // Every decimal total is declared with precision 28 and scale 8 so that fractional
            // totals come back without truncation to integers.
            parameters.Add("@decBuyFloatQty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decBuyDiscountTotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decSaleQty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decSaleFloatQty", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decSaleDiscountTotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decSaleTaxTotal", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            parameters.Add("@decGrossProfit", 0, System.Data.DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            // These three outputs are comma-separated lists. feecolums drives ExpandColumns, and
            // sumnamestr and sumtotalstr are paired by index in AddSummaryItems.
            parameters.Add("@feecolums", "", System.Data.DbType.String, ParameterDirection.Output);
            parameters.Add("@sumtotalstr", "", System.Data.DbType.String, ParameterDirection.Output);
            parameters.Add("@sumnamestr", "", System.Data.DbType.String, ParameterDirection.Output);
            //执行
            DataTable dataSource = new DataTable();

            
            // The context is disposed as soon as the call returns, so the DataTable and the output
            // parameters are the only things kept.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {

                dataSource = db.QueryDataTable("GP_Buy_ProviderSaleInfo",
                    parameters, null,null,
                    CommandType.StoredProcedure, true);
            }
           
            // sumData is cleared on every query so totals from earlier filters never linger. If
            // the page comes back empty it stays empty, AddSummaryItems then writes zeros and
            // ExpandColumns adds no fee columns.
            sumData.Clear();
            if (dataSource.Rows.Count > 0)
            {
                sumData.Add("RowCount", parameters.Get<Int32>("@intRowCount"));
                sumData.Add("BuyQty", parameters.Get<Decimal>("@decBuyQty"));
                sumData.Add("BuyFloatQty", parameters.Get<Decimal>("@decBuyFloatQty"));
                sumData.Add("BuyDiscountTotal", parameters.Get<Decimal>("@decBuyDiscountTotal"));
                sumData.Add("SaleQty", parameters.Get<Decimal>("@decSaleQty"));
                sumData.Add("SaleFloatQty", parameters.Get<Decimal>("@decSaleFloatQty"));
                sumData.Add("SaleDiscountTotal", parameters.Get<Decimal>("@decSaleDiscountTotal"));
                sumData.Add("SaleTaxTotal", parameters.Get<Decimal>("@decSaleTaxTotal"));
                sumData.Add("GrossProfit", parameters.Get<Decimal>("@decGrossProfit"));
                sumData.Add("feecolums", parameters.Get<String>("@feecolums"));
                //合计字段
                sumData.Add("sumtotalstr", parameters.Get<String>("@sumtotalstr"));
                sumData.Add("sumnamestr", parameters.Get<String>("@sumnamestr"));


            }
            // The item count comes from the procedure's row-count output even when this page has
            // no rows.
            SetItemCount(parameters.Get<Int32>("@intRowCount"));
            return dataSource;
        }
        /// <summary>
        /// Returns the hash filled by the latest Query. RowCount defaults to 0 when the hash is
        /// empty.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        /// <summary>
        /// The sumData parameter hides the field of the same name. Everything in this method reads
        /// the argument that is passed in.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Gross profit is shown as "****" unless the session EID is 2 or the cost-price
                // permission is set.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("grossprofit", "****");
                }
                else
                {
                    items.Add("grossprofit", sumData["GrossProfit"]);
                }
                items.Add("buyqty", sumData["BuyQty"]);
                items.Add("buyfloatqty", sumData["BuyFloatQty"]);
                items.Add("buydiscounttotal", sumData["BuyDiscountTotal"]);
                items.Add("saleqty", sumData["SaleQty"]);
                items.Add("salefloatqty", sumData["SaleFloatQty"]);
                items.Add("salediscounttotal", sumData["SaleDiscountTotal"]);
                items.Add("saletaxtotal", sumData["SaleTaxTotal"]);
                // Splitting an empty string gives one empty entry. The Any check then finds
                // nothing, so no fee items are added.
                string[] names = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (names.Any(a => a != ""))
                {
                    // Fee values are matched to fee names by position: the i-th name gets the i-th
                    // value from sumtotalstr.
                    string[] values = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (int i = 0; i < names.Length; i++)
                    {
                        items.Add(names[i], values[i]);
                    }
                    if (values.Length > 0)
                    {
                        // Adds the grand fee total as the decimal sum of every value, for example
                        // "12.5,7.5" gives 20.
                        items.Add("费用合计", values.Sum(a => Decimal.Parse(a)));
                    }

                }
            }
            else
            {
                // When there are no totals, only the standard columns are set to zero and no fee
                // items appear.
                items.Add("buyqty", 0);
                items.Add("buyfloatqty",0);
                items.Add("buydiscounttotal", 0);
                items.Add("saleqty", 0);
                items.Add("salefloatqty", 0);
                items.Add("salediscounttotal", 0);
                items.Add("saletaxtotal", 0);
                items.Add("grossprofit", 0);
            }

        }

        /// <summary>
        /// Adds one ColumnExpandInfo, then for every entry in the list sets Name to "Customer" and
        /// appends each fee name as a caption and its lower-case form as a data field. For example,
        /// "Freight,Insurance" gives the captions Freight and Insurance and the fields freight and
        /// insurance.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            string[] feecolums = sumData.GetValue<string>("feecolums", "").Split(',');
            // A single empty entry drops all fee columns, so "A,,B" gives none, just as an empty
            // string does.
            if (feecolums.Any(a => a == ""))
            {
                feecolums = new string[] { };
            }
            list.Add(new ColumnExpandInfo());
            foreach (ColumnExpandInfo info in list)
            {
                info.Name = "Customer";
                foreach (string feename in feecolums)
                {
                    info.Captions.Add(feename);
                    info.DataFields.Add(feename.ToLower());
                }
            }

        }

    }
}
