/*
 * Builds the purchase two-dimensional detail ledger report. BuyMultiDetail is the page controller:
 * it pushes date range, grid switches, button permissions and feature flags into Context for the
 * client script, and hands it a BuyMultiDetailDataProvider built from the same pageParams. The
 * provider runs the GP_Buy_MultiReport_Detail stored procedure one page at a time and keeps the
 * procedure's output totals in sumData. DoSum, AddSummaryItems and ExpandColumns then read that
 * sumData, so they reflect whichever Query call ran last.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using TelriDor.Web.Core;
using Galbenia.Web;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.Selectors;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiDetail
{
    public class BuyMultiDetail : ReportBaseController<BuyMultiDetailPageParams>
    {
        /// <summary>
        /// The visible-column rights are fetched once per controller instance, keyed by the fixed
        /// "saleOrder" name and the current session EID, and stored in DtColumns.
        /// </summary>
        public BuyMultiDetail()
        {
            var purcharsOrderService = Resolve<IPublicAppService>();
            DtColumns = purcharsOrderService.GetReportGridVisibleControlRight(
                "saleOrder", SessionManager.EID);
        }

        public override void Initialize()
        {
            // The base initialization runs before any Context entry is written.
            base.Initialize();

            //初始化脚本参数
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            Context["showStype"] = UserConfigSetting.IfSType;
            Context["ReportSettings_IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // The two grid flags overlap: Gridtype 2 turns on only the discount columns, 1 only
            // the tax columns, and 4 turns on both; any other value leaves both false.
            Context["discountgridtype"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;

            //按钮权限
            Context["SearchButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_QUREY;
            Context["PrintButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_BUY_REMITTANCE_STATISTICS_EXPORT;


            // The data source gets the same pageParams object the controller was built with.
            Context["saleStatSource"] = new BuyMultiDetailDataProvider(pageParams);
            Context["showstype"] = VersionInfo.IsS9Version();
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;

            //启动参数
            Context["usecargo"] = UserConfigSetting.mngcargospace;
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["ifmulticode"] = UserConfigSetting.IfMultiCode;
            // QC items are shown only when both the buy-QC setting and the QC report view
            // permission are on.
            Context["showQCItem"] = UserConfigSetting.AllowBuyQC && LimitSetting.LIMIT_BUYQC_REPORT_VIEW;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Same title string as reportName on the data provider.
            return new ReportPageInfo() { PageTitle = "采购二维表明细账本" };
        }

        /// <summary>
        /// 设置价格名称
        /// </summary>
        private void SetPriceNameShow()
        {
            // Rows come back ordered by Bas_PriceNameSet.ID, and column 2 is SetName, so each
            // Context key depends on a fixed row position rather than on FiledName.
            DataTable dt = serachPriceNames();
            // At least 19 rows are needed because the highest index read is 18; with fewer rows
            // every label falls back to its default.
            if (dt.Rows.Count >= 19)
            {
                // Rows 0 to 4 are the five preset buy prices; an empty SetName keeps the default
                // label.
                Context["preBuyPrice1ShowName"] = !string.IsNullOrEmpty(dt.Rows[0][2].ToString()) ? dt.Rows[0][2].ToString() : "预设进价1";
                Context["preBuyPrice2ShowName"] = !string.IsNullOrEmpty(dt.Rows[1][2].ToString()) ? dt.Rows[1][2].ToString() : "预设进价2";
                Context["preBuyPrice3ShowName"] = !string.IsNullOrEmpty(dt.Rows[2][2].ToString()) ? dt.Rows[2][2].ToString() : "预设进价3";
                Context["preBuyPrice4ShowName"] = !string.IsNullOrEmpty(dt.Rows[3][2].ToString()) ? dt.Rows[3][2].ToString() : "预设进价4";
                Context["preBuyPrice5ShowName"] = !string.IsNullOrEmpty(dt.Rows[4][2].ToString()) ? dt.Rows[4][2].ToString() : "预设进价5";

                // Rows 6 to 15 map to preset sale prices 1 to 10, and rows 16 to 18 to the retail,
                // top sale and low sale labels.
                Context["preSalePrice1ShowName"] = !string.IsNullOrEmpty(dt.Rows[6][2].ToString()) ? dt.Rows[6][2].ToString() : "预设售价1";
                Context["preSalePrice2ShowName"] = !string.IsNullOrEmpty(dt.Rows[7][2].ToString()) ? dt.Rows[7][2].ToString() : "预设售价2";
                Context["preSalePrice3ShowName"] = !string.IsNullOrEmpty(dt.Rows[8][2].ToString()) ? dt.Rows[8][2].ToString() : "预设售价3";
                Context["preSalePrice4ShowName"] = !string.IsNullOrEmpty(dt.Rows[9][2].ToString()) ? dt.Rows[9][2].ToString() : "预设售价4";
                Context["preSalePrice5ShowName"] = !string.IsNullOrEmpty(dt.Rows[10][2].ToString()) ? dt.Rows[10][2].ToString() : "预设售价5";
                Context["preSalePrice6ShowName"] = !string.IsNullOrEmpty(dt.Rows[11][2].ToString()) ? dt.Rows[11][2].ToString() : "预设售价6";
                Context["preSalePrice7ShowName"] = !string.IsNullOrEmpty(dt.Rows[12][2].ToString()) ? dt.Rows[12][2].ToString() : "预设售价7";
                Context["preSalePrice8ShowName"] = !string.IsNullOrEmpty(dt.Rows[13][2].ToString()) ? dt.Rows[13][2].ToString() : "预设售价8";
                Context["preSalePrice9ShowName"] = !string.IsNullOrEmpty(dt.Rows[14][2].ToString()) ? dt.Rows[14][2].ToString() : "预设售价9";
                Context["preSalePrice10ShowName"] = !string.IsNullOrEmpty(dt.Rows[15][2].ToString()) ? dt.Rows[15][2].ToString() : "预设售价10";
                Context["retailPriceShowName"] = !string.IsNullOrEmpty(dt.Rows[16][2].ToString()) ? dt.Rows[16][2].ToString() : "零售价";
                Context["topSalePriceShowName"] = !string.IsNullOrEmpty(dt.Rows[17][2].ToString()) ? dt.Rows[17][2].ToString() : "最高售价";
                Context["lowSalePriceShowName"] = !string.IsNullOrEmpty(dt.Rows[18][2].ToString()) ? dt.Rows[18][2].ToString() : "最低售价";

                // Row 5 sits between the buy and sale blocks and supplies the top buy price label.
                Context["topBuyPriceShowName"] = !string.IsNullOrEmpty(dt.Rows[5][2].ToString()) ? dt.Rows[5][2].ToString() : "最高进价";
            }
            else
            {
                Context["preBuyPrice1ShowName"] = "预设进价1";
                Context["preBuyPrice2ShowName"] = "预设进价2";
                Context["preBuyPrice3ShowName"] = "预设进价3";
                Context["preBuyPrice4ShowName"] = "预设进价4";
                Context["preBuyPrice5ShowName"] = "预设进价5";
                Context["preSalePrice1ShowName"] = "预设售价1";
                Context["preSalePrice2ShowName"] = "预设售价2";
                Context["preSalePrice3ShowName"] = "预设售价3";
                Context["preSalePrice4ShowName"] = "预设售价4";
                Context["preSalePrice5ShowName"] = "预设售价5";
                Context["preSalePrice6ShowName"] = "预设售价6";
                Context["preSalePrice7ShowName"] = "预设售价7";
                Context["preSalePrice8ShowName"] = "预设售价8";
                Context["preSalePrice9ShowName"] = "预设售价9";
                Context["preSalePrice10ShowName"] = "预设售价10";
                Context["retailPriceShowName"] = "零售价";
                Context["topSalePriceShowName"] = "最高售价";
                Context["lowSalePriceShowName"] = "最低售价";
                Context["topBuyPriceShowName"] = "最高进价";
            }
        }
        private DataTable serachPriceNames()
        {
            // Reads all price-name rows; the caller depends on this ORDER BY for its positional
            // indexing.
            string sql = @" SELECT ps.FiledName,ps.DefaultName,ps.SetName FROM  Bas_PriceNameSet ps ORDER BY ps.ID ";
            // The connection is opened from the factory registered under an empty key and disposed
            // when the table has been read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return db.QueryDataTable(sql);
            }
        }

        /// <summary>
        /// Exposed to the client script; the bill type is passed straight to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

    }

    /// <summary>
	/// 采购二维表明细账本 - 数据提供器
	/// </summary>
	[Serializable]
    public class BuyMultiDetailDataProvider : ReportSpDataSource<BuyMultiDetailPageParams>, IPagerDataColumnExpands
    {
        public BuyMultiDetailDataProvider(BuyMultiDetailPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            // Cleared after the base constructor runs, overriding whatever value the base set.
            IsFirstSkipQuery = false;
        }


        public override void SetQueryParams(BuyMultiDetailPageParams argument)
        {
            // Only these seven fields are copied from the argument; Query also reads dates, type
            // IDs, dimensions and other queryParams fields.
            queryParams.MakerCode = argument.MakerCode;
            queryParams.MakerName = argument.MakerName;
            queryParams.ChkRed = argument.ChkRed;
            queryParams.IsPass = argument.IsPass;
            queryParams.IsDraft = argument.IsDraft;
            queryParams.Billtype = argument.Billtype;
            queryParams.PBUserCode = argument.PBUserCode;
        }


        protected override DataTable Query(int first, int count)
        {
            // Parameter names must match GP_Buy_MultiReport_Detail; inputs come first, then
            // paging, then the output totals.
            var param = new SqlDbParameters();
            param.Add("@datBeginDate", queryParams.StartDate);
            param.Add("@datEndDate", queryParams.EndDate);
            param.Add("@strPCTypeID", queryParams.PCTypeID);
            param.Add("@strPTypeID", queryParams.PTypeID);
            param.Add("@strBrandID", queryParams.BrandID);
            param.Add("@strPBUserCode", queryParams.PBUserCode);
            param.Add("@intIfService", queryParams.Ptypeproperty);
            param.Add("@ispass", queryParams.IsPass);
            param.Add("@intIncludeDraft", queryParams.IsDraft);
            param.Add("@strDealBTypeID", queryParams.DealBTypeID);
            param.Add("@strETypeID", queryParams.ETypeID);
            param.Add("@strKTypeID", queryParams.KTypeID);
            param.Add("@strDTypeID", queryParams.DTypeID);
            param.Add("@strARTypeID", queryParams.ARTypeID);
            param.Add("@intItemID", queryParams.ItemID);
            param.Add("@strBillType", queryParams.Billtype);
            param.Add("@strExplain", queryParams.Explain);
            param.Add("@strComment", queryParams.Comment);
            // Always sent as 0 here.
            param.Add("@intIfBuyZero", 0);
            param.Add("@intDimension1", queryParams.Dimension1);
            param.Add("@intLevel1", queryParams.Level1);
            param.Add("@intDimension2", queryParams.Dimension2);
            param.Add("@intLevel2", queryParams.Level2);
            // @intRedWord takes the type of ChkRed as it stands.
            param.Add("@intRedWord", queryParams.ChkRed);//自动转换参数类型=自copy的参数类型。不是4类型参数，类型是什么就是什么
            // The operator ID comes from the session, not from queryParams.
            param.Add("@strOPID", SessionManager.EID);
            param.Add("@strOrder", string.Empty);
            // A page size of 0 is raised to 1, so the division below never divides by zero.
            if (count == 0)
            {
                count = 1;
            }
            // Converts the zero-based first row into a one-based page number: first 40 with count
            // 20 gives ceil(41/20) = 3; first 0 gives page 1; with count forced to 1, first 5
            // gives page 6.
            param.Add("@intPageNo", Math.Ceiling((Decimal)(first + 1) / count));//向上取整
            param.Add("@intPageSize", count);
            param.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@intPageCount", 0, DbType.Int32, ParameterDirection.Output);
            // All quantity and money totals are returned as decimal(28,8) output parameters,
            // independent of the page size.
            param.Add("@decQty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decMQty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decFloatQty", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);

            param.Add("@decTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decNTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decNDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decNTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decNDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            param.Add("@decTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output ,precision: 28, scale: 8);
            param.Add("@decNTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, precision: 28, scale: 8);
            // The three string outputs are comma-separated lists: fee column names for the grid,
            // and fee summary names with their matching totals.
            param.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            param.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            param.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);
            DataTable[] result;
            DataTable sumResult;
            DataTable fees;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // The procedure returns at least two tables: the page rows first and the fee table
                // second.
                result = db.ExecuteProcedureEx("GP_Buy_MultiReport_Detail", param);
            }
            sumResult = result[0];
            fees = result[1];
            // sumData is emptied on every call, so totals from an earlier page never survive into
            // the current one.
            sumData.Clear();
            // Totals are stored only when the current page has rows; an empty page leaves sumData
            // empty, which makes AddSummaryItems write zeros and ExpandColumns add no fee columns.
            if (sumResult.Rows.Count > 0)
            {
                sumData.Add("RowCount", param.Get<int>("@intRowCount"));
                sumData.Add("Qty", param.Get<decimal>("@decQty"));
                sumData.Add("MQty", param.Get<decimal>("@decMQty"));
                sumData.Add("FloatQty", param.Get<decimal>("@decFloatQty"));
                sumData.Add("Total", param.Get<decimal>("@decTotal"));
                sumData.Add("NTotal", param.Get<decimal>("@decNTotal"));
                sumData.Add("DiscountTotal", param.Get<decimal>("@decDiscountTotal"));
                sumData.Add("NDiscountTotal", param.Get<decimal>("@decNDiscountTotal"));
                sumData.Add("TaxTotal", param.Get<decimal>("@decTaxTotal"));
                sumData.Add("NTaxTotal", param.Get<decimal>("@decNTaxTotal"));
                sumData.Add("DiscountedTotal", param.Get<decimal>("@decDiscountedTotal"));
                sumData.Add("NDiscountedTotal", param.Get<decimal>("@decNDiscountedTotal"));
                sumData.Add("TaxedTotal", param.Get<decimal>("@decTaxedTotal"));
                sumData.Add("NTaxedTotal", param.Get<decimal>("@decNTaxedTotal"));
                sumData.Add("feecolums", param.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", param.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", param.Get<string>("@sumnamestr"));

                // Merges the fee table into sumData using the user's custom-text-sum setting.
                SumDataAdd(sumData, fees, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            // The item count is set from @intRowCount even when the page is empty.
            SetItemCount(param.Get<int>("@intRowCount"));
            return sumResult;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Returns the row count saved by the last Query, or 0 when sumData holds nothing.
            itemCount = sumData.GetValue<int>("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Money totals are masked with **** when the session EID is not 2 and the
                // cost-price permission is off; quantities are shown in every case.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("total", ("****"));
                    items.Add("ntotal", ("****"));
                    items.Add("discounttotal", ("****"));
                    items.Add("ndiscounttotal", ("****"));
                    items.Add("taxtotal", ("****"));
                    items.Add("ntaxtotal", ("****"));
                    items.Add("discountedtotal", ("****"));
                    items.Add("ndiscountedtotal", ("****"));
                    items.Add("taxedtotal", ("****"));
                    items.Add("ntaxedtotal", ("****"));
                }
                else
                {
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
                }
                items.Add("qty", sumData["Qty"]);
                items.Add("mqty", sumData["MQty"]);
                items.Add("floatqty", sumData["FloatQty"]);

                // Splitting an empty string yields one empty entry, so the Any check skips fee
                // summaries when no names were returned.
                var feecolums = sumData.GetValue<string>("sumnamestr", "").Split(',');
                if (feecolums.Any(x => x != ""))
                {
                    // Names and totals are paired by position: sumnamestr "A,B" with sumtotalstr
                    // "1.5,2" adds A = 1.5 and B = 2, and the fee sum adds 3.5.
                    var fee = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                    for (int i = 0; i < feecolums.Length; i++)
                    {
                        items.Add(feecolums[i], fee[i]);
                    }
                    if (fee.Length > 0)
                    {
                        // Every entry in sumtotalstr must parse as a decimal for this sum.
                        items.Add("费用合计", fee.Sum(a => decimal.Parse(a)));
                    }
                }

                // The base adds the remaining summary items with the same flags that Query passed
                // to SumDataAdd.
                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                // With no totals, each fixed summary column shows 0; no fee summaries are added.
                items.Add("qty", (0));
                items.Add("mqty", (0));
                items.Add("floatqty", (0));
                items.Add("total", (0));
                items.Add("ntotal", (0));
                items.Add("discounttotal", (0));
                items.Add("ndiscounttotal", (0));
                items.Add("taxtotal", (0));
                items.Add("ntaxtotal", (0));
                items.Add("discountedtotal", (0));
                items.Add("ndiscountedtotal", (0));
                items.Add("taxedtotal", (0));
                items.Add("ntaxedtotal", (0));
            }
        }

        #region IPagerDataColumnExpands 成员

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // Reads the fee column names saved by the last Query; with no totals this is an empty
            // string.
            var feecolums = sumData.GetValue<string>("feecolums", "").Split(',');
            // Any empty name drops the whole list, so "A,,B" adds no fee columns at all, not just
            // the blank one.
            if (feecolums.Any(x => x == ""))
            {
                feecolums = new string[] { };
            }
            // A fresh entry is appended first, and the loop then changes every entry in the list,
            // including any that were already there.
            list.Add(new ColumnExpandInfo());
            foreach (ColumnExpandInfo ci in list)
            {
                ci.Name = "Customer";
                foreach (var f in feecolums)
                {
                    ci.Captions.Add(f);
                    // Data fields are the lower-cased fee names, while captions keep the original
                    // text.
                    ci.DataFields.Add(f.ToLower());
                }
            }
        }

        #endregion

        public override string reportName()
        {
            // Same title as the page title in GetPageInfo.
            return "采购二维表明细账本";
        }
    }
}
