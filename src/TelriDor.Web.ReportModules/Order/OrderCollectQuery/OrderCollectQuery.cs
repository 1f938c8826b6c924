/*
 * Builds the sale or purchase order summary report. OrderCollectQuery puts labels, permission
 * flags and a data provider into the page Context, choosing each value by whether BillType is the
 * sale-order type. OrderCollectQueryDataProvider keeps one OrderCollectQueryPageParam, copies new
 * filters into it through SetQueryParams, and runs Web_SaleOrderCollectQuery for both bill types.
 * GetResultTable then adds per-row text columns that split quantities into two units through
 * saleConvertMethod and MyFormat, and it fills unit-price columns as total divided by quantity.
 * AddSummaryItems names the quantity and amount columns that get totals.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.Selectors;

namespace TelriDor.Web.ReportModules.Order.OrderCollectQuery
{
    public class OrderCollectQuery : ReportBaseController<OrderCollectQueryPageParam>
    {
        public override void Initialize()        
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            // In this method, every BillType other than SALEORDER_VCHTYPE takes the purchase
            // values, not only the purchase type.
            Context["type"] = (int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE ? "发" : "收";
            Context["doubleunit"] = UserConfigSetting.DoubleUnit;
            Context["showUnit"] = (int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE;
            Context["billtype"] = (int)pageParams.BillType;         
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            // HasTax is true for Gridtype 1 or 4. BackHasTax also needs BackAffectsCompleteStatus.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["BackHasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4) && UserConfigSetting.BackAffectsCompleteStatus;

            if ((int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE)
            {
                Context["isPrint"] = LimitSetting.LIMIT_SALE_ORDER_SUMINFO_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_SALE_ORDER_SUMINFO_EXPORT;
                // ReplaceTotalmoney is empty when LIMIT_CHECKSALEPRICE is set and "****"
                // otherwise. The purchase branch tests LIMIT_CHECKCOSTPRICE instead.
                Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";     
            }
            else
            {
                Context["isPrint"] = LimitSetting.LIMIT_BUYORDER_SUMINFO_PRINT;
                Context["isExport"] = LimitSetting.LIMIT_BUYORDER_SUMINFO_EXPORT;
                Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";               
            }
            Context["title"] = (int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE ? "销售订单汇总表" : "采购订单汇总表";
            Context["showGroupMX"] = (int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE
                                   ? LimitSetting.LIMIT_SALE_ORDER_GROUPMX_SEARCH
                                   : LimitSetting.LIMIT_BUYORDER_MXINFO_SEARCH;
            // The provider keeps this pageParams object, so its queries use the BillType the page
            // was opened with.
            Context["OrderCollect"] = new OrderCollectQueryDataProvider(pageParams);

        }

        /// <summary>
        /// Sale and purchase types replace the base id with a fixed page id, and any other type
        /// keeps the base id. The result always ends in "_0"; a sale order, for example, gives
        /// "SALE_ORDER_SUMINFO_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string RightPageID = base.InitConfigId(entity);
            if ((int)pageParams.BillType == (int)BillType.SALEORDER_VCHTYPE)
            {
                RightPageID = "SALE_ORDER_SUMINFO";
            }
            if ((int)pageParams.BillType == (int)BillType.BUYORDER_VCHTYPE)
            {
                RightPageID = "LIMIT_BUYORDER_SUMINFO";
            }
            return string.Format("{0}_0", RightPageID);


        }
        public override ReportPageInfo GetPageInfo()
        {
            // Reads the raw "billtype" request value instead of pageParams.BillType. Only the
            // exact string "300" gets the sale page info; anything else gets the purchase one.
            if (this.Request.Params["billtype"].ToString() == "300")
            {
                return new ReportPageInfo()
                {
                    PageID = "SALE_ORDER_SUMINFO",
                    PageTitle = "销售订单汇总表"
                };

            }
            else
            {
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_BUYORDER_SUMINFO",
                    PageTitle = "采购订单汇总表"
                };


            }
        }
    }
    #region OrderCollectQueryPageParam
    [Serializable]
    public class OrderCollectQueryPageParam : PageBaseParams
    {
        public OrderCollectQueryPageParam()
        {
            // OperatorID is captured from the session when the object is constructed.
            // SetQueryParams does not copy it, so the provider keeps the operator of the
            // parameters it was built with.
            OperatorID = SessionManager.EID;
        }
        public int OperatorID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 类目ID字符串
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 商品ID字符串
        /// </summary>
        public string PIDS { get; set; }
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string PCIDs { get; set; }
        /// <summary>
        /// 品牌ID字符串
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 往来单位ID字符串
        /// </summary>
        public string BIDs { get; set; }
        /// <summary>
        /// 员工ID字符串
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 仓库ID字符串
        /// </summary>
        public string KIDs { get; set; }
        /// <summary>
        /// 部门ID字符串 
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 审核条件(0-全部，大于0 只取审核后的)
        /// </summary>
        public string IfAudit { get; set; }
        /// <summary>
        /// 终止订单(true-是，false-无)
        /// </summary>
        public bool IfStop { get; set; }
        /// <summary>
        /// 辅助单位
        /// </summary>
        public int UnitConvert { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }
        /// <summary>
        /// 查询类型 =0 按商品明细查询 =1 按单据查询
        /// </summary>
        public int SearchType { get; set; }
    }
    #endregion
    #region OrderCollectQueryDataProvider
    [Serializable]
    public class OrderCollectQueryDataProvider : MemoryDataProviderBase<OrderCollectQueryPageParam>
    {
        public OrderCollectQueryDataProvider(OrderCollectQueryPageParam argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {

        }

        protected override DataTable Query()
        {
            SqlDbParameters paramList = new SqlDbParameters();
            paramList.Add("@OperatorID", queryParams.OperatorID);
            paramList.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            paramList.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            paramList.Add("@EIDS", queryParams.EIDs.AsEmptyIfNull());
            paramList.Add("@BIDS", queryParams.BIDs.AsEmptyIfNull());
            paramList.Add("@KIDS", queryParams.KIDs.AsEmptyIfNull());
            paramList.Add("@PIDS", queryParams.PIDS.AsEmptyIfNull());
            paramList.Add("@BrandIDs", queryParams.BrandIDs.AsEmptyIfNull());
            paramList.Add("@DIDS", queryParams.DIDs.AsEmptyIfNull());
            paramList.Add("@SIDS", queryParams.SIDs.AsEmptyIfNull());
            paramList.Add("@IfStop", queryParams.IfStop);
            paramList.Add("@billtype", queryParams.BillType);
            paramList.Add("@searchType", queryParams.SearchType);
            paramList.Add("@unitconvert", queryParams.UnitConvert);
            paramList.Add("@pcids", queryParams.PCIDs.AsEmptyIfNull());
            paramList.Add("@ifaudit", queryParams.IfAudit.AsEmptyIfNull());
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = ctx.QueryDataTable("Web_SaleOrderCollectQuery", paramList,
                    commandType: CommandType.StoredProcedure);


                // The return sits inside the using block, so the context stays open while
                // GetResultTable runs. The table is modified in place and returned.
                return GetResultTable(dt);
            }
        }
        /// <summary>
        /// Only these columns are totalled. The assistunit text columns and the per-row price
        /// columns filled in GetResultTable are not listed here.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("total");
            items.Add("taxtotal");
            items.Add("reachqty");
            items.Add("reachtotal");
            items.Add("reachtaxtotal");
            items.Add("backqty");
            items.Add("backtotal");
            items.Add("backtaxtotal");
            items.Add("notqty");
            items.Add("nottotal");
            items.Add("nottaxtotal");
            items.Add("orderqty");
            items.Add("ordertotal");
            items.Add("ordertaxtotal");
            items.Add("overqty");
            items.Add("overtotal");
            items.Add("overtaxtotal");
            items.Add("deposit");

        }

        /// <summary>
        /// BillType is not copied here, so it keeps whatever value queryParams already holds.
        /// PIDS is copied as-is and may stay null until Query converts it.
        /// </summary>
        public override void SetQueryParams(OrderCollectQueryPageParam argument)
        {
            // Filters are copied field by field into the existing queryParams instead of replacing
            // it, which is how OperatorID from construction carries into later queries.
            this.queryParams.SIDs = argument.SIDs.AsEmptyIfNull();
            this.queryParams.PIDS = argument.PIDS;
            this.queryParams.PCIDs = argument.PCIDs.AsEmptyIfNull();
            this.queryParams.BrandIDs = argument.BrandIDs.AsEmptyIfNull();
            this.queryParams.BIDs = argument.BIDs.AsEmptyIfNull();
            this.queryParams.EIDs = argument.EIDs.AsEmptyIfNull();
            this.queryParams.KIDs = argument.KIDs.AsEmptyIfNull();
            this.queryParams.DIDs = argument.DIDs.AsEmptyIfNull();
            this.queryParams.IfAudit = argument.IfAudit.AsEmptyIfNull();
            this.queryParams.IfStop = argument.IfStop;
            this.queryParams.UnitConvert = argument.UnitConvert;
            this.queryParams.StartDate = argument.StartDate.AsEmptyIfNull();
            this.queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            this.queryParams.SearchType = argument.SearchType;


        }
        /// <summary>
        /// 已到数量、到货金额、
        /// </summary>
        /// <param name="dt"></param>
        private DataTable GetResultTable(DataTable dt)
        {
            // Only the six assistunit columns are added here. The price columns written below must
            // already be in the procedure's result, otherwise setting them throws.
            dt.Columns.Add("assistunit1", typeof(string));
            dt.Columns.Add("assistunit2", typeof(string));
            dt.Columns.Add("assistunit3", typeof(string));
            dt.Columns.Add("assistunit4", typeof(string));
            dt.Columns.Add("assistunit5", typeof(string));
            dt.Columns.Add("assistunit6", typeof(string));

            string unit1;
            string unit2;
            decimal unitRate;
            unitRate = 0;
            foreach (DataRow dr in dt.Rows)
            {
                unit1 = dr["unit1"].ToString();
                unit2 = dr["unit2"].ToString();
                // A DBNull rate counts as 0, which sends the row to the branch that blanks all six
                // assistunit columns.
                unitRate = (dr["unitrate1"] == DBNull.Value ? 0 : Convert.ToDecimal(dr["unitrate1"])).ToTranslateRateDecimal();
                //辅助单位不为空,基本单位不为空, 换算率不为0
                if (unit2 != "" && unit1 != "" && unitRate != 0)
                {
                    // Rows that pass the unit check but whose queryParams.BillType is neither sale
                    // nor purchase order keep DBNull in the assistunit columns, because no branch
                    // writes them.
                    if ((int)queryParams.BillType == (int)BillType.SALEORDER_VCHTYPE || (int)queryParams.BillType == (int)BillType.BUYORDER_VCHTYPE)
                    {
                        // Column mapping: assistunit1 is qty, 2 reachqty, 3 notqty, 4 orderqty, 5
                        // overqty, 6 backqty. A DBNull quantity converts to an empty string, and
                        // it gives an empty result just as zero does.
                        dr["assistunit1"] = string.IsNullOrEmpty(dr["qty"].ToString()) || Convert.ToDecimal(dr["qty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["qty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                        dr["assistunit2"] = string.IsNullOrEmpty(dr["reachqty"].ToString()) || Convert.ToDecimal(dr["reachqty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["reachqty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                        dr["assistunit3"] = string.IsNullOrEmpty(dr["notqty"].ToString()) || Convert.ToDecimal(dr["notqty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["notqty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                        dr["assistunit4"] = string.IsNullOrEmpty(dr["orderqty"].ToString()) || Convert.ToDecimal(dr["orderqty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["orderqty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                        dr["assistunit5"] = string.IsNullOrEmpty(dr["overqty"].ToString()) || Convert.ToDecimal(dr["overqty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["overqty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                        dr["assistunit6"] = string.IsNullOrEmpty(dr["backqty"].ToString()) || Convert.ToDecimal(dr["backqty"]) == 0 ? string.Empty : saleConvertMethod(Convert.ToDecimal(dr["backqty"]).ToQty(), Convert.ToDecimal(unitRate).ToTranslateRateDecimal(), unit1, unit2);
                    }

                }
                else
                {
                    dr["assistunit1"] = "";
                    dr["assistunit2"] = "";
                    dr["assistunit3"] = "";
                    dr["assistunit4"] = "";
                    dr["assistunit5"] = "";
                    dr["assistunit6"] = "";

                }
                // 取单价
                dr["price"] = string.IsNullOrEmpty(dr["qty"].ToString()) || Convert.ToDecimal(dr["qty"]) == 0 ? 0 : (Convert.ToDecimal(dr["total"]).ToTotal() / Convert.ToDecimal(dr["qty"]).ToQty()).ToPrice();
                // Each price is its total divided by its quantity after the ToTotal and ToQty
                // helpers, then passed through ToPrice; for example, total 120 with qty 10 gives
                // 12. An empty or zero quantity yields 0, which also keeps the division from
                // running on zero.
                dr["reachprice"] = string.IsNullOrEmpty(dr["reachqty"].ToString()) || Convert.ToDecimal(dr["reachqty"]) == 0 ? 0 : (Convert.ToDecimal(dr["reachtotal"]).ToTotal() / Convert.ToDecimal(dr["reachqty"]).ToQty()).ToPrice();
                dr["backprice"] = string.IsNullOrEmpty(dr["backqty"].ToString()) || Convert.ToDecimal(dr["backqty"]) == 0 ? 0 : (Convert.ToDecimal(dr["backtotal"]).ToTotal() / Convert.ToDecimal(dr["backqty"]).ToQty()).ToPrice();
                dr["notprice"] = string.IsNullOrEmpty(dr["notqty"].ToString()) || Convert.ToDecimal(dr["notqty"]) == 0 ? 0 : (Convert.ToDecimal(dr["nottotal"]).ToTotal() / Convert.ToDecimal(dr["notqty"]).ToQty()).ToPrice();
                dr["orderprice"] = string.IsNullOrEmpty(dr["orderqty"].ToString()) || Convert.ToDecimal(dr["orderqty"]) == 0 ? 0 : (Convert.ToDecimal(dr["ordertotal"]).ToTotal() / Convert.ToDecimal(dr["orderqty"]).ToQty()).ToPrice();
                dr["overprice"] = string.IsNullOrEmpty(dr["overqty"].ToString()) || Convert.ToDecimal(dr["overqty"]) == 0 ? 0 : (Convert.ToDecimal(dr["overtotal"]).ToTotal() / Convert.ToDecimal(dr["overqty"]).ToQty()).ToPrice();
            }
            return dt;
        }
        /// <summary>
        /// 按单位组合显示数量
        /// </summary>
        /// <param name="qty">数量</param>
        /// <param name="unitrate">换算率</param>
        /// <param name="unit1">基本单位</param>
        /// <param name="unit2">辅助单位</param>
        string saleConvertMethod(decimal qty, decimal unitrate, string unit1, string unit2)
        {
            // Whole parts are labelled with unit2, and fractional parts, multiplied by unitrate,
            // are labelled with unit1. The branches below are tested in order and the first match
            // wins; equal unit names skip the split entirely.
            decimal smallUnitQty = new decimal(0);
            decimal bigUnitQty = new decimal(0);
            string strRes = string.Empty;
            //基本单位=辅助单位 
            if (unit1 == unit2)
            {
                if (qty == 0)
                {
                    strRes = ("0" + unit1);
                }
                else
                {
                    strRes = (MyFormat(qty)) + unit2;
                }
            }
            //小数点后位数为0,数量不为0 
            else if (System.Text.RegularExpressions.Regex.IsMatch(MyFormat(qty), @"^-?[1-9]\d*$") && Math.Abs(qty) != 0)
            {
                // A whole number after MyFormat, such as 3.000 giving "3", needs no split and is
                // shown as 3 followed by unit2.
                strRes = MyFormat(qty) + unit2;
            }
            //0<数量绝对值<1
            else if (Math.Abs(qty) < 1 && Math.Abs(qty) > 0)
            {
                // Below one whole unit, the quantity is converted entirely into unit1: qty 0.25
                // with unitrate 12 gives 3 followed by unit1.
                smallUnitQty = qty * unitrate;
                strRes = Convert.ToDecimal(ApplicationUtil.FormatNumberZeroQty(MyFormat(smallUnitQty), 2)) + unit1;
            }
            //数量绝对值>1的时候 分解成单位1 和单位2
            else if (Math.Abs(qty) > 1)
            {
                //整数部分
                bigUnitQty = Math.Floor(qty);
                // Example: qty 2.5 with unitrate 12 gives bigUnitQty 2 and smallUnitQty 0.5 × 12 =
                // 6, so the text is 2, unit2, 6, unit1. When the remainder comes out as 0, only
                // the unit2 part is shown.
                smallUnitQty = Convert.ToDecimal(ApplicationUtil.FormatNumberZeroQty(((qty - bigUnitQty) * unitrate), 2));
                if (smallUnitQty == 0)
                {
                    strRes = MyFormat(bigUnitQty) + unit2;
                }
                else
                {
                    strRes = MyFormat(bigUnitQty) + unit2 + Convert.ToDecimal(MyFormat(smallUnitQty)) + unit1;
                }
            }
            else if (Math.Abs(qty) == 0)
            {
                // A zero quantity ends up here and is shown as "0" followed by unit1.
                strRes = "0" + unit1;
            }
            return strRes;
        }

        /// <summary>
        /// Drops trailing fractional zeros by splitting the decimal's ToString at '.': 2.500 gives
        /// "2.5", 3.00 gives "3", and a value with no '.' is returned whole.
        /// </summary>
        private string MyFormat(decimal number)
        {
            string result = string.Empty;
            string[] array = number.ToString().Split('.');
            bool flag = true;
            if (array.Length == 2)
            {
                foreach (char item in array[1].ToCharArray())
                {
                    if (item != '0')
                    {
                        flag = false;
                        break;
                    }
                }
            }

            // flag stays true when every fractional digit is '0', so only the integer part is
            // returned.
            if ((array.Length == 2 && flag) || array.Length == 1)
            {
                result = array[0];
            }
            else
            {
                result = array[0] + "." + array[1].TrimEnd('0');
            }
            return result;
        }
        private string buyConvertMethod(decimal qty, decimal unitrate, string unit1, string unit2)
        {
            string showstr = "";
            if (qty != 0 && unitrate != 0 && !string.IsNullOrEmpty(unit1) && !string.IsNullOrEmpty(unit2))
            {
                if (qty >= unitrate)
                {
                    decimal yustr = (qty % unitrate);
                    if (yustr == 0)
                    {
                        showstr = Convert.ToDecimal(MyFormat((qty / unitrate))) + unit2;
                    }
                    else
                    {
                        showstr = Convert.ToDecimal(MyFormat(((qty - yustr) / unitrate))) + unit2 + MyFormat(yustr) + unit1;
                    }
                }
                else
                {
                    showstr = MyFormat(qty) + unit1;
                }
            }
            return showstr;
        }

    }
    #endregion
}
