/*
 * Drives the sales-order bill page. The constructor binds the sales-order app service to this
 * page's bill type. Initialize then fills the page Context with permission flags, user settings,
 * column captions and the starting bill, which is new or loaded from the page parameters. Most
 * [WebMethod] callbacks pass straight through to the shared public bill service. Save, audit,
 * load, price-response and bill generation go through the sales-order app service or the audit
 * provider. A few methods query the database directly: VIP balances by SQL text, and stopping or
 * resuming order lines through stored procedures whose return codes become messages.
 */
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleOrderBill
{
    /// <summary>
    /// 销售订单-单据界面主要逻辑类
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SaleOrderBillLimitValidator), SaleOrderBillPagePowerItem.SeePage)]
    public class SaleOrderBill : BillBaseController<SaleOrderPageParams>, IBillPages, IGridConfigColumns
    {

        #region 常量、变量、属性

        public BillType BillTypes { get { return BillType.SALEORDER_VCHTYPE; } }

        /// <summary>
        /// Resolved and bound once in the constructor and never replaced, so every call on this
        /// controller shares the same bound instance.
        /// </summary>
        public ISaleOrderBillAppService SaleOrderBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        #endregion

        #region 构造函数

        public SaleOrderBill()
        {
            // Resolve must come before Bind, and Bind must run before any other call, so that
            // later service calls work against the sales-order bill type.
            SaleOrderBillAppService = Resolve<ISaleOrderBillAppService>();
            SaleOrderBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }
        
        #endregion 构造函数

        #region 初始化页面

        public override void Initialize()
        {
            // The base initialization runs first. After it, this method picks the starting bill: a
            // positive BillNumberId loads that bill, while null parameters or a zero or negative
            // id create a new one.
            base.Initialize();
            //控制页面显示字段
            Context["saleorderbillview"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;
            Context["profitev"] = LimitSetting.LIMIT_FORECAST_MAOLI;

            //初始新单,或传入页面参数初始单据
            if (pageParams==null)
            {
                //新单
                this.Context["Bill"] = NewBill();
            }
            else if (pageParams.BillNumberId > 0)
            {
                //传参加载单据              
                this.Context["Bill"] = LoadBill(pageParams.BillNumberId, pageParams.ModifyAuditBill == 1);
            }
            else
            {
                // A zero or negative BillNumberId lands here and gets a new bill, the same as when
                // no page parameters are given.
                this.Context["Bill"] = NewBill();
            }
            //控制有选项卡的单据顶部区域
            if (pageParams != null && pageParams.IsShow == 1)
            {
                // IsShow equal to 1 selects the MyFlexBlock style and hides the top area. Any
                // other value, or no parameters, selects MyFlexBlock2 and shows it.
                this.Context["style"] = "MyFlexBlock"; ;
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }

            //开启此功能后以销售价查询，历史销售价取商品当前主销售价。
            Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;

            // Fixed defaults for this page: the detail grid is editable and the bill is not
            // treated as a POS bill.
            Context["GridReadOnly"] = false;
            //商品款色自定义显示字段
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPosBill"] = false;

            //双单位管理
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            //启用发出商品成本
            Context["Costing"] = UserConfigSetting.Costing;

            // Start and end dates are set to the full DateTime range rather than any configured
            // period.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;

            // Both red-word entries start empty; nothing on this page fills them.
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;

            //价格类型 1=金额 2=百分比
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)BillTypes);
            //价格表头（固定名称）金额（折后金额） 百分比（折扣）
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillTypes);

            //进货:1开启含税色块 销售:2开启折扣色块 4两个都开启
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            // Gridtype 1 turns on only the tax block, 2 only the discount block, and 4 both. For
            // example, Gridtype 4 gives HasTax and HasDiscount true, while Gridtype 3 gives both
            // false.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            // The VIP card block needs VIP management switched on and the discount block active
            // (Gridtype 2 or 4).
            Context["HasVipCard"] = UserConfigSetting.UseVipManage && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            // The currency tax and currency discount blocks follow the same Gridtype rule as
            // HasTax and HasDiscount, but only when foreign currency is enabled.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);

            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            Context["IsShowBarcodePrint"] = LimitSetting.LIMIT_BARCODEPRINT;//是否显示二维码

            //默认先启用价目表的才显示
            PriceNameSetUtils priceNameUtils = Resolve<PriceNameSetUtils>();

            // The page reads this list of sale price types to fill its preset price choices.
            Context["PrePrices"] = priceNameUtils.GetSalePriceTypeListBill(2);

            //允许商品一次挑选多个同款色
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            //允许多选的情况
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;

            //在开启了不启用字段限制按钮且有允许修改业务员的权限时，允许点击修改业务员按钮
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            // This calls the same web method the page can call later, so the initial currency list
            // matches later refreshes.
            Context["Currencies"] = GetAccountCurrency();

            //如果设置销售订单销售价格默认为 1 时赋值为销售价。
            Context["IFSaleOrderSalePrice"] = UserConfigSetting.IFSaleOrderSalePrice;

            Context["IsVipVisible"] = true;
            //应收余额 应付余额
            Context["ShowARTotal"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;
            Context["ShowAPTotal"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
            // The combined receivable/payable total shows only when the operator holds both
            // balance permissions.
            Context["ShowARAPTotal"] = (LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL && LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL);

            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            //商品名称根据尺码分类/款色分类 设置标识

            Context["ProdcutClassify"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify=="999");

            //页面控制字段显示状态
            Context["ShowBillCustom"] = false;
            Context["CloseVisible"] = false;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowGridComment"] = true;
            // The multi-warehouse setting is looked up by the bill type's number as a string. Only
            // a stored value of exactly 1 enables it.
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillTypes).ToString()) == 1 ? true : false;
            // Goods number, production date and valid date each need the user setting and
            // AllowDateGoodsnumberCosting. The service check is called separately for each of the
            // three flags.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["IsUnitAccoutQtyVisible"] = UserConfigSetting.DoubleUnit;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            // Stop-details mode applies only when page parameters exist and IsStop equals 1.
            Context["IsStopDetails"] = (pageParams != null && pageParams.IsStop == 1);

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // On an S1 version the price-response view is always off, whatever the operator's
            // permission.
            Context["LIMIT_PRICE_RESPONSE_VIEW"] = ((VersionInfo.IsS1Version() == false) ? LimitSetting.LIMIT_PRICE_RESPONSE_VIEW : false);

            // An empty string lets the page show sale prices. Without the check-sale-price
            // permission the page gets a four-asterisk mask instead.
            Context["BillSettings_SalePrice"] = (LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****");

            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;

            //是否有打印报表权限、、、
            Context["isPrint"] = LimitSetting.LIMIT_SALE_ORDER_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SALE_ORDER_EXPORT;
            // Express print settings need both the print permission and electronic bill printing.
            Context["isexpresssettings"] = LimitSetting.LIMIT_SALE_ORDER_PRINT && UserConfigSetting.UseBillelectronicsPrint;


            //表格自定义列
            var systemConfig = ((IGridConfigStoreProvider)new GridCustomConfigStoreProvider()).LoadData("SALEORDER_VCHTYPE_0_grid_117");
            // Default captions for the ten numeric custom columns ud16 to ud25. The loop below
            // overwrites them when a custom column definition exists.
            Context["billdiy_ud16"] = "数字自定义1";
            Context["billdiy_ud17"] = "数字自定义2";
            Context["billdiy_ud18"] = "数字自定义3";
            Context["billdiy_ud19"] = "数字自定义4";
            Context["billdiy_ud20"] = "数字自定义5";
            Context["billdiy_ud21"] = "数字自定义6";
            Context["billdiy_ud22"] = "数字自定义7";
            Context["billdiy_ud23"] = "数字自定义8";
            Context["billdiy_ud24"] = "数字自定义9";
            Context["billdiy_ud25"] = "数字自定义10";

            // Every custom column starts hidden. Only the loop below, or the stored grid captions,
            // can switch a flag on.
            Context["v_billdiy_ud16"] = false;
            Context["v_billdiy_ud17"] = false;
            Context["v_billdiy_ud18"] = false;
            Context["v_billdiy_ud19"] = false;
            Context["v_billdiy_ud20"] = false;
            Context["v_billdiy_ud21"] = false;
            Context["v_billdiy_ud22"] = false;
            Context["v_billdiy_ud23"] = false;
            Context["v_billdiy_ud24"] = false;
            Context["v_billdiy_ud25"] = false;
            Context["v_Ptype_pid_Standard"] = false;
            Context["v_Ptype_pid_Type"] = false;

            // Rows with an empty columnname or displayname are skipped. Each other row sets
            // Context[columnname] to its caption and Context["v_" + columnname] to isdisplay. For
            // example, a row (billdiy_ud16, "Weight", true) replaces the default caption and shows
            // the column. Column names outside the defaults add new Context keys.
            foreach (var item in PublicAppService.GetBillDiyColumns("117", 3))
            {
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }


            // The stored grid configuration must exist, hold more than one entry and contain
            // ColumnsCaption. Then the mere presence of a caption key, whatever its value, turns
            // on the matching product standard or type column.
            if (systemConfig != null && systemConfig.Count > 1 && systemConfig.Keys.Contains("ColumnsCaption"))
            {
                var columnsCaption = systemConfig["ColumnsCaption"] as HashObject;
                if (columnsCaption.Keys.Contains("Ptype_pid_Standard"))
                {
                    Context["v_Ptype_pid_Standard"] = true;
                }
                if (columnsCaption.Keys.Contains("Ptype_pid_Type"))
                {
                    Context["v_Ptype_pid_Type"] = true;
                }
            }
        }

        /// <summary>
        /// 新单
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        private BillHeaderDto NewBill(BillHeaderDto refreshparams = null)
        {
            // The public service builds the header from the bill type and, when given, the
            // previous header. With SaleOrderSysDate on, ReachDate is overwritten with the current
            // system date.
            BillHeaderDto bill = PublicAppService.NewBill(BillTypes, refreshparams);
            if (UserConfigSetting.SaleOrderSysDate)
            {
                bill.ReachDate = UserConfigSetting.NowDate;
            }
            return bill;
        }
        #endregion 

        #region 异步回调函数
        /// <summary>
        /// 保存成功之后重置按钮
        /// </summary>
        /// <param name="refreshparams"></param> 
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The just-saved header goes in as refreshparams, so the next blank bill is built from
            // it and also gets the SaleOrderSysDate rule.
            return NewBill(refreshparams);
        }

        /// <summary>
        /// 显示的账户和币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }


        /// <summary>
        /// 挑选商品返回商品明细
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Pass-through: the service expands the chosen products into detail rows for the grid.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// 回车录入商品推荐仓库
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // Pass-through with the current header, so the service can suggest a warehouse from
            // the bill's context when a product is entered by keyboard.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        /// <summary>
        /// 是否存在促销活动 
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        /// <summary>
        /// 获取账户类型
        /// </summary>
        /// <param name="sid">仓库编号</param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // Pass-through; the caller supplies the bill type rather than using this page's type.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill">单据编号参数dto</param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // The bill code comes entirely from the service, based on the values in the DTO.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取业务员信息
        /// </summary>
        /// <param name="bid">客户主键</param>
        /// <param name="eid">员工编号</param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <param name="bid">客户主键</param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 客户应收总额 应付总额统计
        /// </summary>
        /// <param name="bid">客户主键</param>
        /// <param name="sid">仓库编码</param>
        /// <param name="cid">客户主键</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Pass-through of all four keys; the page decides which receivable or payable totals
            // to display.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取每个商品的唯一可用的货位库存
        /// </summary>
        /// <param name="pid">商品编号</param>
        /// <param name="kid">仓库主键</param>
        /// <param name="itemid">来源明细单行Id</param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = default(BillType))
        {
            // When the caller omits billtype, the enum's default value is forwarded, not this
            // page's bill type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 批量获取商品的库存可用数量和虚拟库存
        /// </summary>
        /// <param name="ptypeList"></param>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Same stock query as MultGoodsStocksQTY, but through the service method that also
            // returns virtual stock, with false as its flag.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 获取批号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 查询批号现存量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput<IList<GoodsNumberEntity>> QueryGoodsNumber(QueryGoodsNumberDto input)
        {
            // The stock service is resolved on every call. OperatorID is always overwritten with
            // the session's employee id, so a value sent by the page is ignored.
            var service = IocManager.Instance.Resolve<IGoodsStockAppService>();
            input.OperatorID = SessionManager.EID;
            return service.QueryGoodsNumber(input);
        }

        /// <summary>
        /// 加载单据自定义
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取基础资料显示
        /// </summary>
        /// <param name="typeid">199：字典项Dict_TypeProperty，10000016：项目Bas_ProjDict，10000017：特有信息1Bas_PtyUd1Dict，10000018：特有信息2Bas_PtyUd2Dict，10000019：特有信息3Bas_PtyUd3Dict
        /// 20：币种Bas_Currency，10000023：物流公司Bas_Transmode，105：城市Bas_City
        /// </param>
        /// <param name="type">type：1的时候为基础资料，2：表类型的数据</param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // The meaning of typeid and type is listed in the summary above; the result is
            // returned untyped as object.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取商品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 商品包装单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Adds this page's bill type, so unit information is fetched for a sales-order
            // context.
            return PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }

        /// <summary>
        /// 打印提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 maps to isaudit 0; any other value, including 0, maps to isaudit
            // 1.
            int isaudit = 0;
            if (draft == 1) { isaudit = 0; } else { isaudit = 1; }
            return PublicAppService.IsPrintTipRequired(billtype, isaudit);
        }

        /// <summary>
        /// 检测账户是否被引用
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取会员卡信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }

        /// <summary>
        /// 获取会员卡信息（分仓储值余额）
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetVipInfo(int vipid, int sid)
        {
            // By default the card row is read from the card table, and its own BalanceChargeMoney
            // is returned under the stypeczyemoney alias.
            var refSql = "SELECT *,BalanceChargeMoney AS stypeczyemoney FROM dbo.Bas_VipCard where id=@vipid";

            //开启了余额储值分仓库的参数
            if (UserConfigSetting.Vipbillstoredbystypeid && sid != 0)
            {
                // With per-store VIP balances on and a nonzero sid, the balance comes from the
                // per-store table through a LEFT JOIN. ISNULL makes a card without a row for that
                // store report 0. For example, sid 5 with no row still returns the card, with
                // stypeczyemoney 0.
                refSql = "SELECT a.*,ISNULL(vs.BalanceChargeMoney,0) AS stypeczyemoney FROM dbo.Bas_VipCard a LEFT JOIN dbo.Bas_VipCard_Stype vs ON a.ID = vs.VipID AND vs.sid = @sid where a.id=@vipid ";
            }
            // A database context is created for this call and disposed when the using block ends.
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@vipid", vipid);
                // @sid is added even when the default query does not use it, so both query texts
                // share the same parameter set.
                param.Add("@sid", sid);
                return db.SelectFirstRow(refSql, param);
            }
        }

        /// <summary>
        /// 批量获取商品的虚拟库存
        /// </summary>
        /// <param name="ptypeList"></param>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 获取商品行单价 (根据传入按哪个字段取值      优先保留折后金额原始值，百分比： 取传入折扣原始值 确定折后金额原始值)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public Galbenia.Web.Script.IHashObject GetRowPriceFormPriceRule(Galbenia.Web.Script.IHashObject param)
        {
            // The service works out the row price; per the summary, it keeps the original
            // after-discount amount, or derives it from the discount in percentage mode.
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }

        /// <summary>
        /// 获取商品计量单位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="muid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 模糊查询商品编码信息
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 检查表头折扣是否符合设置要求
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // Adds this page's bill type, so the header discount is checked against the
            // sales-order rules.
            return PublicAppService.CheckDiscount(this.BillTypes, discount);
        }

        /// <summary>
        /// 传入仓库/客户/部门时 获取默认账户，客户币种，汇率，应收/预收款
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        #endregion

        #region 调用单据模块

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="saleOrderBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Auditing(SaleOrder_SaveBillInput saleOrderBill)
        {
            // The bound app service is cast to the auditing interface. If it does not implement
            // IBillAuditingAppService for this input type, the cast throws InvalidCastException.
            return ((IBillAuditingAppService<SaleOrder_SaveBillInput>)this.SaleOrderBillAppService).Auditing(saleOrderBill);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="saleOrderBill"></param>
        /// <returns></returns>
        [WebMethod, MethodAuthority(SaleOrderBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SaleOrder_SaveBillInput saleOrderBill)
        {
            try
            {
                // Saving goes through the save-provider interface of the same bound service. A
                // ValidationException is turned into a result holding the errors of all its
                // objects in one flat list, so the page gets a result instead of an exception.
                // Other exceptions still propagate.
                return ((ISaveBillCoreAppProvider<SaleOrder_SaveBillInput>)this.SaleOrderBillAppService).Save(saleOrderBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SaleOrder_LoadBillDto LoadBill(long billNumberID)
        {
            try
            {
                // Any failure while loading, whatever its cause, is replaced by an exception with
                // one fixed message saying the bill does not exist or was deleted.
                return this.SaleOrderBillAppService.LoadBill(billNumberID);
            }
            catch
            {
                throw new Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        /// 销售订单价格响应单组单
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public SaleOrderWithPriceResponseBillDto LoadPriceResponseBill(PriceResponseBillInputDto dto)
        {
            // Builds a sales order grouped from price-response data through the bound app service.
            return SaleOrderBillAppService.LoadPriceResponseBill(dto);
        }

        /// <summary>
        /// 根据源单生成目标单据
        /// </summary>
        /// <param name="billnumberid">源单主键</param>
        /// <param name="billType">目标单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillHandleResult AuditGenerateBill(long billnumberid, BillType billType)
        {
            // The result object is created here and filled in by GenerateBillCore, which reports
            // success or errors through it rather than by a return value.
            BillHandleResult result = new BillHandleResult();
            SaleOrderBillAppService.GenerateBillCore(billnumberid, billType, result);
            return result;
        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <returns></returns>
        public SaleOrder_LoadBillDto LoadBill(long billNumberID, bool modifyauditbill = false)
        {
            // With one argument, C# chooses the overload that has no optional parameter, so this
            // calls the web method and does not recurse. That overload also supplies the not-found
            // message. This version is not a web method; Initialize uses it to carry the
            // modify-audited-bill flag.
            var load = this.LoadBill(billNumberID);
            load.ModifyAuditBill = modifyauditbill;
            return load;
        }

        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SaleOrder_SaveBillInput saleOrderBill)
        {
            // Only BillNumberId, BillType and the session's employee id reach the audit provider;
            // the rest of the input is ignored.
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleOrderBill.BillNumberId;
            revokeAuditParams.BillType = saleOrderBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        /// <summary>
        /// 判断单据是否被审核
        /// </summary>
        /// <param name="saleOrderBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(SaleOrder_SaveBillInput saleOrderBill)
        {
            // Same lookup keys as RevokeAuditBill but without the employee id; only asks whether
            // audit records exist.
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleOrderBill.BillNumberId;
            revokeAuditParams.BillType = saleOrderBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }

        /// <summary>
        /// 订单明细中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="ID"></param>
        /// <param name="Reason"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleOrderBillPagePowerItem.Stop)]
        public string StopDetails(long BillNumberID, int ID, string Reason)
        {
            // The stored procedure's return code becomes a message: 1 means the order is already
            // stopped, 2 the order is complete, 3 the detail was stopped, and 6 the line is
            // complete and cannot be stopped. Any other code, 0 included, returns an empty string.
            // An exception is not rethrown; its message is returned as the result string.
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var ModifyResultCode = 0;
                var param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                param.Add("@ID", ID);
                param.Add("@BillType", BillTypes);
                param.Add("@Reason", Reason);
                try
                {
                    ModifyResultCode = db.ExecuteReturnValueProcedure("Gp_StopOrderBillDetails", param);

                    switch (ModifyResultCode)
                    {
                        case 1:
                            return "已是中止订单，不用再中止！";
                        case 2:
                            return "已完成订单！";
                        case 3:
                            return "已中止明细！";
                        case 6:
                            return "这行商品已完成，不能中止！";
                        default:
                            return "";
                    }
                }
                catch (Exception exception)
                {
                    return exception.Message;
                }
            }
        }

        /// <summary>
        /// 取消订单明细中止
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SaleOrderBillPagePowerItem.Stop)]
        public string FreeStopBillDetails(long BillNumberID, int ID)
        {
            using (var db = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>("").Create())
            {
                var ModifyResultCode = 0;
                var param = new TelriDor.DbConnection.SqlDbParameters();
                param.Add("@BillNumberID", BillNumberID);
                param.Add("@ID", ID);
                param.Add("@BillType", BillTypes);
                try
                {
                    // Return code 1 means the line was not stopped, and 2 means the order quantity
                    // exceeds the requisition quantity, so the stop cannot be lifted. Other codes
                    // give an empty string, and exceptions return their message.
                    ModifyResultCode = db.ExecuteReturnValueProcedure("Gp_FreeStopOrderBillDetails", param);

                    switch (ModifyResultCode)
                    {
                        case 1:
                            return "非已中止的明细，无法解除中止！";
                        case 2:
                            return "订单数量大于请购单数量，无法解除中止！";
                        default:
                            return "";
                    }
                }
                catch (Exception exception)
                {
                    return exception.Message;
                }
            }
        }

        /// <summary>
        /// 单品折扣取值规则
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            // Pass-through: the single-product discount for this product and dealing customer.
            return PublicAppService.GetBrandSaleDiscount(PID,DealBID);
        }

        /// <summary>
        /// 获取客户、商品是否跟踪销价
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // Returns the service's int flag for price tracking for this customer.
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        /// <summary>
        /// 批量获取商品的库存可用数量 
        /// </summary>
        /// <param name="ptypeList"></param>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            // Available stock only, without the virtual stock of
            // MultGoodsStocksQTYAndVirtualStockQty.
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 获取促销单据打印需要促销价信息
        /// </summary>
        /// <param name="BillDate"></param>
        /// <param name="SID"></param>
        /// <param name="BID"></param>
        /// <param name="VIPID"></param>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            // Forwards every key unchanged; BillDate stays a string for the service to interpret.
            return PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);
        }

        /// <summary>
        /// Reads the multi-account detail of a saved bill; the caller passes the bill type.
        /// </summary>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        #endregion

        #region IGridConfigColumns 成员

        /// <summary>
        /// Builds the grid's column visibility from the per-operator control table for this grid
        /// configuration id. Column 0 of each row is the column name and column 1 is its status.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var configs = new FxGridColumnsConfigCollection();
            //填充表格配置信息 此处传单据ID数据（添加相应字段）  此方法获取表格设置的数据  根据需求，转换具体代码

            var columnsControl = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID); //填充预览状态
            bool virtualstockqty = UserConfigSetting.PtypeVirtualStock;

            // Only these column names can be changed by the control table; rows for any other
            // column are ignored.
            List<string> allConfig = "munit,mqty,nmprice,unit,qty,nprice,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,reachqty,remarks,accountqty,factqty,virtualstockqty,locknumber".Split(',').ToList();
            if (columnsControl != null)
            {
                for (int i = 0; i < columnsControl.Rows.Count; i++)
                {
                    string columnName = columnsControl.Rows[i][0].ToString();
                    string columnstatu = columnsControl.Rows[i][1].ToString();
                    // Empty statuses are skipped. A non-numeric status makes Convert.ToInt32
                    // throw. Status 1 adds Visible for both states, status 2 adds the enum default
                    // for the first and Visible for the second, and other values add nothing. For
                    // example, the row (qty, 2) adds qty with the default and Visible.
                    if (!string.IsNullOrEmpty(columnstatu))
                    {
                        int colums = Convert.ToInt32(columnstatu);
                        if (allConfig.Contains(columnName))
                        {
                            if (colums == 1)
                            {
                                configs.Add(columnName, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (colums == 2)
                            {
                                configs.Add(columnName, default(DatafieldStatus), DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a control table, the only change is hiding virtualstockqty when virtual
                // stock is off. With a table, that setting is not consulted here.
                if (virtualstockqty == false)
                {
                    configs.AddVisible("virtualstockqty", false);
                }
            }
            return configs;
        }

        /// <summary>
        /// 自动录入商品数据
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            // Pass-through: customer-specific product codes used for automatic product entry.
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        /// <summary>
        /// 获取商品单位是否属于此商品
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            // Pass-through: whether the unit belongs to the product, returned as a hash object.
            return PublicAppService.CheckPtypeUnit(pid, uid);
        }

        /// <summary>
        /// 获取单据数据-启用初期
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the opening-period flag on the shared service instance before building the
            // bill, so the flag stays set for later calls on that instance. This path calls the
            // service's NewBill directly and skips the local ReachDate rule.
            this.PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return this.PublicAppService.NewBill(this.BillTypes);
        }


        /// <summary>
        /// 获取单据前一张或后一张
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false before the lookup
            // runs.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 加载其他表单单据明细
        /// </summary>
        /// <param name="dto"></param>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            return PublicAppService.LoadOtherBillDetails(dto);
        }

        /// <summary>
        /// 一次打开选中单据-拼接sql语句
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Served by the selector utility service, not the public bill service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 打印完成删除单据缓存
        /// </summary>
        /// <param name="billguid"></param>
        /// <returns></returns>
        [WebMethod]
        public int DeletePrintBill(string billguid)
        {
            // Returns the service's int result for removing the print cache entry of that bill
            // guid.
            return PublicAppService.deletePrintBill(billguid);
        }

        /// <summary>
        /// 获取换算成本
        /// </summary>
        [WebMethod]
        public IHashObject GetTranspositionCost()
        {
            // Pass-through: conversion cost data from the public service.
            return PublicAppService.GetTranspositionCost();
        }

        #endregion

    }
}
