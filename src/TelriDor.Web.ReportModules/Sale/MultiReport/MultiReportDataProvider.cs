/*
 * Runs the GP_Sale_MultiReport stored procedure for one page of the sales two-dimensional report
 * and keeps its output parameters in sumData as report totals. Query must run first: DoSum,
 * AddSummaryItems and ExpandColumns all read the sumData it fills, so before any query they see it
 * empty. AddSummaryItems turns those totals into grid summary cells, hiding cost and gross profit
 * from operators without the cost-price permission and adding one cell per extra fee.
 * ExpandColumns adds one data column per fee name the procedure reports.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Sale.MultiReport
{
    /// <summary>
    /// 获取当前查询条件的数据
    /// </summary>
    [System.Serializable]
    public class MultiReportDataProvider : SpDataProviderBase<MultiReportPageParams>, IPagerDataColumnExpands
    {
        protected string Parid { get; set; }

        public MultiReportDataProvider(MultiReportPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
        }

        /// <summary>
        /// 读取数据，获取当前查询条件
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(MultiReportPageParams argument)
        {
            // Query reads every filter from queryParams, so a replacement takes effect on the next
            // Query call.
            queryParams = argument;
        }

        /// <summary>
        /// 获取报表查询数据
        /// </summary>
        /// <param name="first"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            // A zero count becomes 1 because the page number divides by count, and decimal
            // division by zero throws; the page number is Math.Ceiling((first + 1) / count),
            // 1-based, so first 0 with count 20 gives page 1, first 20 gives 21/20 = 1.05 and page
            // 2, first 40 gives page 3, and with count 1 the page is first + 1.
            if (count == 0)
            {
                count = 1;
            }

            // 输入参数
            var sqlParam = new SqlDbParameters
                               {
                                   { "@datBeginDate", queryParams.StartDate },
                                   { "@@datEndDate", queryParams.EndDate },
                                   { "@strPCTypeID", queryParams.PCTypeID },
                                   { "@strPTypeID", queryParams.PTypeID },
                                   { "@strBrandID", queryParams.BrandID },
                                   { "@StockTypeIds", queryParams.StockTypeIds },
                                   { "@ispass", queryParams.IsPass },
                                   { "@intIncludeDraft", queryParams.IsDraft },
                                   { "@strDealBTypeID", queryParams.DealBTypeID },
                                   { "@strETypeID", queryParams.ETypeID },
                                   { "@strKTypeID", queryParams.KTypeID },
                                   { "@strDTypeID", queryParams.DTypeID },
                                   { "@strBillType", queryParams.Billtype },
                                   { "@strExplain", queryParams.Explain },
                                   { "@strComment", queryParams.Comment },
                                   { "@intIfSaleZero", queryParams.ChkXs },
                                   
                                   // 维度与级次
                                   { "@intDimension1", queryParams.Dimension1 },
                                   { "@intLevel1", queryParams.Level1 },
                                   { "@intDimension2", queryParams.Dimension2 },
                                   { "@intLevel2", queryParams.Level2 },
                                   
                                   { "@intOPID", SessionManager.EID },           // 操作员用户
                                   { "@strOrder", string.Empty },                 // 排序
                                    {"@intPageNo",Math.Ceiling((first+1m)/count)},
                                 { "@intPageSize", count }, // 每页的记录数
                                   { "@intNeedSumUp", queryParams.NeedSumUp },  // 是否需要汇总
                                   
                                  
                                   // 输出参数
                                   { "@intRowCount", 0, DbType.Int32, ParameterDirection.Output },      // 总记录数
                                   { "@intPageCount", 0, DbType.Int32, ParameterDirection.Output },    // 总页总
                                   { "@decQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },           // 数量
                                   { "@decMQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },          // 无税数量
                                   { "@decFloatQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },      // 浮动数量
                                   { "@decZeroQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 0售数量
                                   { "@decGiftQty", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 赠送数量
                                   { "@decTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 销售总计(含税)
                                   { "@decNTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 不含税总计
                                   { "@decDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 折扣总计(含税)
                                   { "@decNDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 不含税折扣总计
                                   { "@decTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 税额合计
                                   { "@decNTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 不含税税额合计
                                   { "@decDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 折后合计(不含税)
                                   { "@decNDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 不含税折后合计
                                   { "@decTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 价税合计
                                   { "@decNTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 不含税价税合计
                                   { "@decCostTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 出库成本
                                   { "@decGrossfit", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },       // 毛利额
                                   { "@decGrossFitRate", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8 },           // 毛利率
                                   { "@feecolums", "", DbType.String, ParameterDirection.Output },      // 其他费用名称
                                   { "@sumtotalstr", "", DbType.String, ParameterDirection.Output },      // 其他费用合计
                                   { "@sumnamestr", "", DbType.String, ParameterDirection.Output },      // 其他费用名称
                               };
            // The procedure fills the output parameters during the call, so sqlParam.Get only
            // gives its values after QueryDataTable returns; the db context is disposed once the
            // table is read.
            DataTable result;
            using (IDbContext idbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
                result = idbcontext.QueryDataTable("GP_Sale_MultiReport", sqlParam, null, 3600, CommandType.StoredProcedure, true);

            // sumData is cleared on every call and filled only when rows come back, so an empty
            // page leaves it empty; then DoSum reports zero items and AddSummaryItems takes its
            // all-zero branch.
            sumData.Clear();
            if (result.Rows.Count > 0)
            {
                // AddSummaryItems, DoSum and ExpandColumns read these key names exactly, so a
                // rename here has to be made there too.
                sumData.Add("RowCount", sqlParam.Get<int>("@intRowCount"));        // 记录数
                sumData.Add("Qty", sqlParam.Get<decimal>("@decQty"));           // 数量
                sumData.Add("MQty", sqlParam.Get<decimal>("@decMQty"));           // 无税数量
                sumData.Add("FloatQty", sqlParam.Get<decimal>("@decFloatQty"));           // 浮动数量
                sumData.Add("ZeroQty", sqlParam.Get<decimal>("@decZeroQty"));           // 0售数量
                sumData.Add("GiftQty", sqlParam.Get<decimal>("@decGiftQty"));           // 赠送数量
                sumData.Add("Total", sqlParam.Get<decimal>("@decTotal"));           // 销售总计(含税)
                sumData.Add("NTotal", sqlParam.Get<decimal>("@decNTotal"));           // 不含税总计
                sumData.Add("DiscountTotal", sqlParam.Get<decimal>("@decDiscountTotal"));           // 折扣总计(含税)
                sumData.Add("NDiscountTotal", sqlParam.Get<decimal>("@decNDiscountTotal"));           // 不含税折扣总计
                sumData.Add("TaxTotal", sqlParam.Get<decimal>("@decTaxTotal"));           // 税额合计
                sumData.Add("NTaxTotal", sqlParam.Get<decimal>("@decNTaxTotal"));           // 不含税税额合计
                sumData.Add("DiscountedTotal", sqlParam.Get<decimal>("@decDiscountedTotal"));           // 折后合计(不含税)
                sumData.Add("NDiscountedTotal", sqlParam.Get<decimal>("@decNDiscountedTotal"));           // 不含税折后合计
                sumData.Add("TaxedTotal", sqlParam.Get<decimal>("@decTaxedTotal"));           // 价税合计
                sumData.Add("NTaxedTotal", sqlParam.Get<decimal>("@decNTaxedTotal"));           // 不含税价税合计
                sumData.Add("CostTotal", sqlParam.Get<decimal>("@decCostTotal"));           // 出库成本
                sumData.Add("Grossfit", sqlParam.Get<decimal>("@decGrossfit"));           // 毛利额
                sumData.Add("GrossFitRate", sqlParam.Get<decimal>("@decGrossFitRate"));           // 毛利率
                // The three fee outputs are comma-separated strings that AddSummaryItems and
                // ExpandColumns split on commas.
                sumData.Add("feecolums", sqlParam.Get<string>("@feecolums"));           // 其他费用名称
                sumData.Add("sumtotalstr", sqlParam.Get<string>("@sumtotalstr"));           // 其他费用合计
                sumData.Add("sumnamestr", sqlParam.Get<string>("@sumnamestr"));           // 其他费用名称
            }

            // The item count is set from the output row count even when no rows came back, so
            // paging follows the procedure's total.
            SetItemCount(sqlParam.Get<int>("@intRowCount"));
            return result;
        }

        /// <summary>
        /// 总计
        /// </summary>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the same sumData that Query filled; when RowCount is missing, as after an
            // empty result, itemCount falls back to 0.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        /// <summary>
        /// 汇总
        /// </summary>
        /// <param name="items"></param>
        /// <param name="sumData"></param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // A non-empty sumData means the last Query returned rows; otherwise every total is
            // shown as 0.
            if (sumData.Count > 0)
            {
                // Cost, gross profit and gross-profit rate are masked as "****" unless EID is 2 or
                // the LIMIT_CHECKCOSTPRICE permission is held.
                if (SessionManager.EID != 2 && !Config.LimitSetting.LIMIT_CHECKCOSTPRICE)//判断操作员
                {
                    items.Add("costtotal", "****");          // 出库成本
                    items.Add("grossfit", "****");           // 毛利额
                    items.Add("grossfitrate", "****");           // 毛利率
                }
                else
                {
                    items.Add("costtotal", sumData["CostTotal"]);          // 出库成本
                    items.Add("grossfit", sumData["Grossfit"]);           // 毛利额
                    items.Add("grossfitrate", sumData["GrossFitRate"]);         // 毛利率
                }
                // Summary keys are lowercase here while sumData keys are mixed case; each pair
                // maps one stored total to one grid column.
                items.Add("qty", sumData["Qty"]);             // 数量
                items.Add("mqty", sumData["MQty"]);             // 无税数量
                items.Add("zeroqty", sumData["ZeroQty"]);               // 0售数量
                items.Add("giftqty", sumData["GiftQty"]);             //赠送数量
                items.Add("floatqty", sumData["FloatQty"]);             // 浮动数量
                items.Add("total", sumData["Total"]);              // 合计(含税)
                items.Add("ntotal", sumData["NTotal"]);                 // 不含税合计
                items.Add("discounttotal", sumData["DiscountTotal"]);                // 折扣合计(含税)
                items.Add("ndiscounttotal", sumData["NDiscountTotal"]);                // 不含税折扣合计
                items.Add("taxtotal", sumData["TaxTotal"]);                // 税额合计
                items.Add("ntaxtotal", sumData["NTaxTotal"]);                // 不含税税额合计
                items.Add("discountedtotal", sumData["DiscountedTotal"]);                // 折后合计（税额模式下）
                items.Add("ndiscountedtotal", sumData["NDiscountedTotal"]);                // 不含税折后合计（税额模式下）
                items.Add("taxedtotal", sumData["TaxedTotal"]);                // 价税合计（折扣模式下）
                items.Add("ntaxedtotal", sumData["NTaxedTotal"]);                // 不含税价税合计（折扣模式下）


                // Splitting "运费,包装费" gives two names and "10.5,4" gives the matching totals, so
                // the cells 运费=10.5 and 包装费=4 are added by position, then 费用合计=14.5; an empty name
                // string splits to a single "" and adds no fee cells.
                var sumnamestr = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (sumnamestr.Any(t => t != ""))
                {
                    var sumtotalstr = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (int i = 0; i < sumnamestr.Length; i++)
                    {
                        items.Add(sumnamestr[i], sumtotalstr[i]);
                    }
                    // Each fee total is parsed with decimal.Parse, so every entry of sumtotalstr
                    // has to be numeric text for the 费用合计 cell to be built.
                    if (sumtotalstr.Length > 0)
                    {
                        items.Add("费用合计", sumtotalstr.Sum(a => decimal.Parse(a)));
                    }
                }

            }
            else
            {
                // Without data the cost columns are shown as 0 rather than "****", since the
                // permission check runs only in the other branch.
                items.Add("qty", 0);             // 数量
                items.Add("mqty", 0);             // 无税数量
                items.Add("floatqty", 0);             // 浮动数量
                items.Add("zeroqty", 0);               // 0售数量
                items.Add("giftqty", 0);             //赠送数量
                items.Add("total", 0);              // 合计(含税)
                items.Add("ntotal", 0);                 // 不含税合计
                items.Add("discounttotal", 0);                // 折扣合计(含税)
                items.Add("ndiscounttotal", 0);                // 不含税折扣合计
                items.Add("taxtotal", 0);                // 税额合计
                items.Add("ntaxtotal", 0);                // 不含税税额合计
                items.Add("discountedtotal", 0);                // 折后合计（税额模式下）
                items.Add("ndiscountedtotal", 0);                // 不含税折后合计（税额模式下）
                items.Add("taxedtotal", 0);                // 价税合计（折扣模式下）
                items.Add("ntaxedtotal", 0);                // 不含税价税合计（折扣模式下）
                items.Add("costtotal", 0);                // 出库成本
                items.Add("grossfit", 0);                // 毛利额
                items.Add("grossfitrate", 0);                // 毛利率
            }
            // The base class runs after the report's own items are added, with the same items and
            // sumData.
            base.AddSummaryItems(items, sumData);
        }

        /// <summary>
        /// 添加其他费用的数据列
        /// </summary>
        /// <param name="list"></param>

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // Reads the fee column names that Query stored; before any query, or after an empty
            // result, feecolums is missing and falls back to "", so no fee columns are added.
            var sumnamestr = sumData.GetValue<string>("feecolums", "").Split(',');
            if (sumnamestr.Any(t => t == ""))
            {
                // If any split entry is empty, all names are dropped: "" and "运费,,包装费" both give
                // no columns, while "运费,包装费" gives two.
                sumnamestr = new string[0];
            }
            // One new entry is appended, then every entry in the list, including any added
            // earlier, is named "Customer" and gets each fee name as caption with its lowercase
            // form as data field.
            list.Add(new ColumnExpandInfo());
            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (var s in sumnamestr)
                {
                    item.Captions.Add(s);
                    item.DataFields.Add(s.ToLower());
                }
            }
        }
    }
}
