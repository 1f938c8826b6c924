/*
 * Supplies the settings and data models for a customer marketing analysis report page, plus the
 * page parameters and row models for a customer recent-purchase list. When the page initializes,
 * it loads the current operator's saved report settings, inserting a default row on first use. It
 * also builds a fixed list of cost-source choices and works out whether the quote section may be
 * shown, placing all three in the page Context. Many analysis models keep figures in private
 * decimals but expose them as strings: money is replaced by "****" when the LimitSetting flags
 * deny the needed price right, and rates get a "%" suffix. Those string setters use Decimal.Parse,
 * so a null or non-numeric value throws.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Report;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    #region 页面配置参数-页面的页面参数param
    /// <summary>
    /// Page parameters for the recent-purchase list, passed through the PageBaseParams base. The
    /// [Serializable] attribute lets the runtime serializer handle instances. IsShowDetail,
    /// SearchType, SearchRule and EID have the same names as the members of
    /// CustomerLatelySaleConfigData.
    /// </summary>
    [Serializable]
    public class CustomerLatelySaleBillPageParam : PageBaseParams
    {
        public int BID { get; set; }
        public int IsShowDetail { get; set; }
        public int SearchType { get; set; }
        public int SearchRule {get; set;}
        public int EID {get; set;}
    }
    #endregion

    #region Config
    /// <summary>
    ///客户营销分析报表页面配置
    /// </summary>
    public class CustomerBusinessConfig : Page
    {
        /// <summary>
        /// Runs the base initialization first, then fills three Context entries: the operator's
        /// saved settings, the cost-source list, and a ShowOffer flag that is false in the S1
        /// version.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // GetConfigData opens its own database context and may insert a row, so the first page
            // load for an operator writes to the database.
            Context["Config"] = GetConfigData();
            Context["costtypelist"] = GetProfitItemList();
            // This repeats the S1 check inside CustomerBusinessConfigData.IsOffer, so the page
            // flag and the stored setting agree on hiding quotes in that version.
            Context["ShowOffer"] = !VersionInfo.IsS1Version();
        }

        /// <summary>
        /// 查找利润表数据
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetProfitItemList()
        {
            // Builds the cost-source options as costid/costname pairs. Ids 1 and 2 are always
            // present; id 3 is added only when SysDataSetting.ProdcutClassify is not the string
            // "0". For example, with "0" the list holds two entries, and with "1" it holds three.
            IHashObjectList result = new HashObjectList();
            IHashObject hash1 = new HashObject();
            hash1.Add("costid", 1);
            hash1.Add("costname", "库存成本");
            result.Add(hash1);

            IHashObject hash2 = new HashObject();
            hash2.Add("costid", 2);
            hash2.Add("costname", "参考成本");
            result.Add(hash2);

            // This is an ordinal string comparison, so a null setting also counts as not "0" and
            // adds the third option.
            if (SysDataSetting.ProdcutClassify != "0")
            {
                IHashObject hash3 = new HashObject();
                hash3.Add("costid", 3);
                hash3.Add("costname", "生产成本");
                result.Add(hash3);
            }
            return result;
        }

        /// <summary>
        /// 客户营销分析表配置基础数据
        /// </summary>
        private CustomerBusinessConfigData GetConfigData()
        {
            // Resolves the database context factory from the IoC container under an empty name.
            // The using block disposes the context after the query and any insert.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters dbParameters = new SqlDbParameters();
                // The settings row is keyed by SessionManager.EID, so each operator id has its own
                // row. The value is passed as a parameter rather than concatenated into the SQL.
                dbParameters.Add("@operateid", SessionManager.EID);
                string sql = "select * from Report_Cus_Config_CustomerBusinessAnalysis where eid=@operateid";
                // QueryFirstOrDefault yields null when there is no row, which leads to the default
                // row being created. If several rows share the eid, only the first one returned is
                // used.
                CustomerBusinessConfigData model = db.QueryFirstOrDefault<CustomerBusinessConfigData>(sql, dbParameters);
                if (model == null)
                {
                    // A new model carries the property initializer defaults: CostSourceType 1;
                    // IsPass, IsOrder, IsSale, IsRefund and ShowChain true; IsDraft false; the int
                    // settings 0; and both dates null.
                    model = new CustomerBusinessConfigData();
                    // IsOffer is set explicitly because its backing field _IsOffer has no
                    // initializer and would otherwise start as false.
                    model.IsOffer = true;
                    model.EID = SessionManager.EID;
                    // The statement lists no columns, so these fifteen values must match the
                    // table's column order exactly, including IsPass before IsDraft. ID is not
                    // supplied and is never read back, so the returned model keeps ID 0. @IsOffer
                    // comes from the IsOffer getter, so a row created on the S1 version stores
                    // false.
                    sql = "insert into Report_Cus_Config_CustomerBusinessAnalysis values (@SearchType ,@StartDate ,@EndDate ,@ChainType ,@AmountStatistics ,@SaleRank ,@CostSourceType ,@IsPass ,@IsDraft ,@IsOffer ,@IsOrder ,@IsSale ,@IsRefund ,@ShowChain ,@EID)";
                    // The model instance is the parameter source for the @ names in the insert.
                    // The model is returned whether it was read or newly created.
                    db.Execute(sql, model);
                }
                return model;
            }
        }
    }
    #endregion

    #region Model
    /// <summary>
    /// 客户营销相关数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessData
    {
        /// <summary>
        /// 报价数据
        /// </summary>
        public CustomerBusinessOfferData CustomerBusinessOfferData { get; set; }

        /// <summary>
        /// 订单数据
        /// </summary>
        public CustomerBusinessOrderData CustomerBusinessOrderData { get; set; }

        /// <summary>
        /// 销售数据
        /// </summary>
        public CustomerBusinessSaleData CustomerBusinessSaleData { get; set; }

        /// <summary>
        /// 销售环比数据
        /// </summary>
        public CustomerBusinessSaleData CustomerBusinessSaleChainData { get; set; }

        /// <summary>
        /// 收款数据
        /// </summary>
        public CustomerBusinessRefundData CustomerBusinessRefundData { get; set; }
    }

    /// <summary>
    /// 报价数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessOfferData
    {
        /// <summary>
        /// Backing decimals for the string-typed properties below. Values are parsed when set and
        /// formatted with ToTotal when read.
        /// </summary>
        private decimal _responsePriceTotal;
        private decimal _grossProfit;

        /// <summary>
        /// 报价毛利参考成本
        /// </summary>
        public bool IsReferenceCostprice { get; set; }

        public int ResponsePriceCount { get; set; }

        /// <summary>
        /// Returns the formatted total only when LIMIT_CHECKSALEPRICE is granted; otherwise it
        /// returns "****". A "****" string passed back into the setter would make Decimal.Parse
        /// throw.
        /// </summary>
        public string ResponsePriceTotal
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    return _responsePriceTotal.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _responsePriceTotal = Decimal.Parse(value);
            }
        }

        public string GrossProfit
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    // In C#, && binds tighter than ||. Profit is shown when the sale-price right
                    // holds and either the stock-cost right holds for a non-reference figure or
                    // the reference-cost right holds for a reference figure. For example,
                    // IsReferenceCostprice true with LIMIT_CHECKCOSTPRICE true but
                    // LIMIT_REFERENCE_COSTPRICE false yields "****".
                    if (LimitSetting.LIMIT_CHECKCOSTPRICE && !IsReferenceCostprice || LimitSetting.LIMIT_REFERENCE_COSTPRICE && IsReferenceCostprice)
                        return _grossProfit.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _grossProfit = Decimal.Parse(value);
            }
        }

        public int ResponsePriceToOrderCount { get; set; }
    }

    /// <summary>
    /// 订单数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessOrderData
    {
        /// <summary>
        /// Quantities are exposed as decimals shaped by ToQty; money and the completion rate are
        /// exposed as strings.
        /// </summary>
        private decimal _unshippedOrderQty;
        private decimal _totalOrderQty;
        private decimal _unshippedOrderMoney;
        private decimal _totalOrderMoney;
        private decimal _orderDoneRate;

        /// <summary>
        /// 未出货订单数
        /// </summary>
        public decimal UnshippedOrderQty
        {
            get
            {
                // Quantities are not masked by any price right; only ToQty formatting is applied
                // on read.
                return _unshippedOrderQty.ToQty();
            }

            set
            {
                _unshippedOrderQty = value;
            }
        }

        /// <summary>
        /// 订单数量
        /// </summary>
        public decimal TotalOrderQty
        {
            get
            {
                return _totalOrderQty.ToQty();
            }

            set
            {
                _totalOrderQty = value;
            }
        }

        /// <summary>
        /// 未出货订单金额
        /// </summary>
        public string UnshippedOrderMoney
        {
            get
            {
                // Order money is masked by the sale-price right alone, the same rule used for
                // quote totals.
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    return _unshippedOrderMoney.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _unshippedOrderMoney = Decimal.Parse(value);
            }
        }

        /// <summary>
        /// 订单金额
        /// </summary>
        public string TotalOrderMoney
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    return _totalOrderMoney.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _totalOrderMoney = Decimal.Parse(value);
            }
        }

        public int OrderCount { get; set; }

        public string OrderDoneRate
        {
            get
            {
                // The rate is stored as a fraction and scaled by 100 before ToPercentage. For
                // example, 0.256 becomes 25.6, then gets a "%" suffix. No price right is checked
                // here.
                return (_orderDoneRate * 100).ToPercentage().ToString() + "%";
            }
            set
            {
                _orderDoneRate = Decimal.Parse(value);
            }
        }
    }

    /// <summary>
    /// 销售数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessSaleData
    {
        /// <summary>
        /// Backing fields for the sale figures. The quantities TotalSaleQty and TotalSaleBackQty
        /// are plain auto-properties and are never masked.
        /// </summary>
        private decimal _totalSaleMoney;
        private decimal _totalSaleBackMoney;
        private decimal _salesGrossProfit;
        private decimal _salesGrossProfitRate;

        /// <summary>
        /// 数量
        /// </summary>
        public decimal TotalSaleQty { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public string TotalSaleMoney
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    return _totalSaleMoney.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _totalSaleMoney = Decimal.Parse(value);
            }
        }

        /// <summary>
        /// 笔数
        /// </summary>
        public int SaleCount { get; set; }

        /// <summary>
        /// 品项数量
        /// </summary>
        public int SalePTypeCount { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        public decimal TotalSaleBackQty { get; set; }

        /// <summary>
        /// 退货金额
        /// </summary>
        public string TotalSaleBackMoney
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    return _totalSaleBackMoney.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                _totalSaleBackMoney = Decimal.Parse(value);
            }
        }

        /// <summary>
        /// 退货笔数
        /// </summary>
        public int SaleBackCount { get; set; }

        /// <summary>
        /// 退货率
        /// </summary>
        public string SaleBackRate
        {
            get
            {
                // Read-only and computed from the two quantities. For example, 3 returned out of
                // 60 sold gives 3 / 60 * 100 = 5, which is then formatted and suffixed with "%". A
                // zero or negative TotalSaleQty returns "0%", so there is no division by zero.
                if (TotalSaleQty > 0)
                {
                    return (TotalSaleBackQty / TotalSaleQty * 100).ToPercentage().ToString() + "%";
                }
                return "0%";
            }
        }

        /// <summary>
        /// 毛利额
        /// </summary>
        public string SalesGrossProfit
        {
            get
            {
                // Sales gross profit needs both the sale-price and the stock-cost rights. Unlike
                // quote profit, it does not consider the reference-cost right.
                if (LimitSetting.LIMIT_CHECKSALEPRICE && LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    return this._salesGrossProfit.ToTotal().ToString();
                }
                return "****";
            }
            set
            {
                this._salesGrossProfit = Decimal.Parse(value);
            }
        }

        /// <summary>
        /// 毛利率
        /// </summary>
        public string SalesGrossProfitRate
        {
            get
            {
                if (LimitSetting.LIMIT_CHECKSALEPRICE && LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    // Like OrderDoneRate, the stored value is a fraction scaled by 100 for
                    // display. Here it is also masked unless both price rights hold.
                    return (this._salesGrossProfitRate * 100).ToPercentage().ToString() + "%";
                }
                return "****";
            }
            set
            {
                this._salesGrossProfitRate = Decimal.Parse(value);
            }
        }

        /// <summary>
        /// 销售排名
        /// </summary>
        public int SaleRank { get; set; }

        /// <summary>
        /// 总排名
        /// </summary>
        public int SaleRankAll { get; set; }


        /// <summary>
        /// 销售优惠
        /// </summary>
        public decimal PreferenceMoney { get; set; }

    }

    /// <summary>
    /// 收款数据
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessRefundData
    {
        /// <summary>
        /// 已收款金额
        /// </summary>
        public decimal RefundTotalMoney { get; set; }

        /// <summary>
        /// 最近收款日期
        /// </summary>
        public String LastRefundDate { get; set; }

        /// <summary>
        /// 最近应收款日期
        /// </summary>
        public string LatelyShouldRefundDate { get; set; }

        /// <summary>
        /// 最近应收款金额
        /// </summary>
        public decimal LatelyShouldTotalMoney { get; set; }

        /// <summary>
        /// 未核销销售额
        /// </summary>
        public decimal SaleNotSettleTotalMoney { get; set; }

        /// <summary>
        /// 逾期金额
        /// </summary>
        public decimal SaleExpiredTotalMoney { get; set; }

        /// <summary>
        /// 逾期笔数
        /// </summary>
        public int SaleExpiredCount { get; set; }

        /// <summary>
        /// 最大逾期天数
        /// </summary>
        public int MaxExpiredDay { get; set; }
    }

    /// <summary>
    /// The per-operator settings row for the analysis report. The property defaults are exactly
    /// what a first-time row is inserted with by CustomerBusinessConfig.GetConfigData.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerBusinessConfigData
    {
        /// <summary>
        /// Holds the raw stored quote flag. Reading IsOffer combines it with the version check, so
        /// the field and the property can differ.
        /// </summary>
        public bool _IsOffer;
        public long ID { get; set; }

        public int SearchType { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int ChainType { get; set; }

        public int AmountStatistics { get; set; }

        public int SaleRank { get; set; }

        /// <summary>
        /// The default of 1 matches costid 1, the first entry built by GetProfitItemList.
        /// </summary>
        public int CostSourceType { get; set; } = 1;

        public bool IsDraft { get; set; }

        public bool IsPass { get; set; } = true;

        public bool IsOffer
        {
            get
            {
                // In the S1 version this always reads false, whatever was stored or assigned. Any
                // code that writes the property value back therefore persists false there.
                return _IsOffer == true && !VersionInfo.IsS1Version();
            }
            set
            {
                _IsOffer = value;
            }
        }

        public bool IsOrder { get; set; } = true;

        public bool IsSale { get; set; } = true;

        public bool IsRefund { get; set; } = true;

        public bool ShowChain { get; set; } = true;

        /// <summary>
        /// The operator id the row belongs to; GetConfigData filters on this column.
        /// </summary>
        public int EID { get; set; }
    }

    /// <summary>
    /// 客户最近购买列表配置
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerLatelySaleConfigData
    {
        //0不显示明细，1显示明细
        public int IsShowDetail { get; set; }

        public int SearchType { get; set; }

        public int SearchRule { get; set; }

        public int EID { get; set; }
    }
    #endregion

    #region 客户最近购买报表数据
    /// <summary>
    /// Pairs the bill-level list with the line-level list for the recent-purchase report. Either
    /// list may be null until assigned, since neither has an initializer.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerLatelySaleData
    {
        /// <summary>
        /// 单据集合
        /// </summary>
        public List<CustomerLatelySaleBillData> CustomerLatelySaleBillData { set; get; }

        /// <summary>
        /// 条码集合
        /// </summary>
        public List<CustomerLatelySaleDetailData> CustomerLatelySaleDetailData { set; get; }
    }

    /// <summary>
    /// One bill-level row of the recent-purchase list. Unlike the analysis models, its amounts are
    /// plain decimals with no masking or formatting in this class.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerLatelySaleBillData :  IndexUserDefineModel
    {
        /// <summary>
        /// 集团单据ID
        /// </summary>
        public long billnumberid { set; get; }

        /// <summary>
        /// 原单据类型
        /// </summary>
        public BillType billtype { set; get; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime billdate { set; get; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string billcode { set; get; }

        /// <summary>
        /// 数量(作废的设为0)
        /// </summary>
        public decimal mqty { set; get; }

        /// <summary>
        /// 数量(作废的设为负数)
        /// </summary>
        public decimal qty { set; get; }

        /// <summary>
        /// 小计
        /// </summary>
        public decimal total { set; get; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal discount { set; get; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal discounttotal { set; get; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal tax { set; get; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal taxmoney { set; get; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal taxtotal { set; get; }

        /// <summary>
        /// 收款金额
        /// </summary>
        public decimal refundtotal { set; get; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal invoicetotal { set; get; }

        /// <summary>
        /// 毛利额
        /// </summary>
        public decimal grossprofittotal { set; get; }

        /// <summary>
        /// 经手人工号
        /// </summary>
        public string eusercode { set; get; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string efullname { set; get; }

        /// <summary>
        /// 制单人工号
        /// </summary>
        public string dusercode { set; get; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string dfullname { set; get; }

        /// <summary>
        /// 审核人工号
        /// </summary>
        public string kusercode { set; get; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string kfullname { set; get; }

        /// <summary>
        /// 说明
        /// </summary>
        public string explain { set; get; }

        /// <summary>
        /// 备注
        /// </summary>
        public string comment { set; get; }

    }

    /// <summary>
    /// One line-level row of the recent-purchase list, with product, unit, price, tax and handler
    /// fields. As with the bill row, no price right is applied in this class.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class CustomerLatelySaleDetailData :  DetailUserDefineModel
    {
        /// <summary>
        /// 母本单据ID
        /// </summary>
        public long billnumberid { set; get; }

        /// <summary>
        /// 原单据类型
        /// </summary>
        public BillType billtype { set; get; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime billdate { set; get; }

        /// <summary>
        /// 经手过账时间
        /// </summary>
        public string posttime { set; get; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string billcode { set; get; }

        /// <summary>
        /// 品项ID
        /// </summary>
        public int pid { set; get; }

        /// <summary>
        /// 品项编码
        /// </summary>
        public string pusercode { set; get; }

        /// <summary>
        /// 品项名称
        /// </summary>
        public string pfullname { set; get; }

        /// <summary>
        /// 品项业务编码
        /// </summary>
        public string pbusercode { set; get; }

        /// <summary>
        /// 品项业务名称
        /// </summary>
        public string pbfullname { set; get; }

        /// <summary>
        /// 品项业务型号
        /// </summary>
        public string pbtype { set; get; }

        /// <summary>
        /// 品项业务规格
        /// </summary>
        public string pbstandard { set; get; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string ifullname { set; get; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string goodsnumber { set; get; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string producedate { set; get; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string validdate { set; get; }

        /// <summary>
        /// 交易单位
        /// </summary>
        public string munit { set; get; }

        /// <summary>
        /// 数量(作废设为0)
        /// </summary>
        public decimal mqty { set; get; }

        /// <summary>
        /// 基本数量(作废的设为负数)
        /// </summary>
        public decimal qty { set; get; }

        /// <summary>
        /// 交易单价
        /// </summary>
        public decimal mprice { set; get; }

        /// <summary>
        /// 小计
        /// </summary>
        public decimal total { set; get; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal discount { set; get; }

        /// <summary>
        /// 折扣后单价
        /// </summary>
        public decimal mdiscountprice { set; get; }

        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal discounttotal { set; get; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal tax { set; get; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal mtaxprice { set; get; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal taxmoney { set; get; }

        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal taxtotal { set; get; }

        /// <summary>
        /// 开票金额
        /// </summary>
        public decimal invoicemoney { set; get; }

        /// <summary>
        /// 毛利额
        /// </summary>
        public decimal grossprofittotal { set; get; }

        /// <summary>
        /// 经手人工号
        /// </summary>
        public string eusercode { set; get; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string efullname { set; get; }

        /// <summary>
        /// 制单人工号
        /// </summary>
        public string dusercode { set; get; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string dfullname { set; get; }

        /// <summary>
        /// 审核人工号
        /// </summary>
        public string kusercode { set; get; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string kfullname { set; get; }

        /// <summary>
        /// A flag plus free-text fields carried through unchanged.
        /// </summary>
        public bool isgift { set; get; }

        public string explain { set; get; }

        public string comment { set; get; }

        public string remarks { set; get; }

    }
    #endregion
}
