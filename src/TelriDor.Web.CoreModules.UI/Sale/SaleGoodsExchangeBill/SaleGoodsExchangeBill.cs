/*
 * Runs the page for the sale goods exchange bill and its ajax calls. The constructor resolves the
 * exchange-bill service, binds it to this bill type, resolves the shared public service and sets
 * that service's _IsIni flag from the "ini" query value. Initialize then puts a loaded or new
 * bill, plus many display flags, into Context for the page. Most web methods forward to the public
 * service; Save, Pass and Auditing go to the exchange-bill service, with Save and Pass turning
 * validation failures into an error result. The _IsIni flag is state shared between calls: the
 * constructor, Initialize and GetNewBillData each set it before asking the service for bill data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.CommonModules.CallUpStreamBill;

namespace TelriDor.Web.CoreModules.UI.Sale.SaleGoodsExchangeBill
{
    /// <summary>
    /// Every request needs a logged-in user, and opening the page is checked through the named
    /// validator type for the SeePage item. The IGridConfigColumns interface is met by
    /// GridColumnsConfig below.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SaleGoodsExchangeBillLimitValidator), SaleGoodsExchangeBillPagePowerItem.SeePage)]
    public class SaleGoodsExchangeBill : BillBaseController<SaleGoodsExchangeBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// This fixed bill type is passed to Bind, NewBill, GetPtypeUnitInfo, CheckDiscount and
        /// GetLastOrNextBillInfo. Initialize names the same enum value directly when it asks for
        /// price style, price info and the multi-warehouse setting.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SALEGOODS_EXCHANGE_VCHTYPE; }
        }
        /// <summary>
        /// 销售换货
        /// </summary>
        public ISaleGoodsExchangeBillAppService SaleGoodsExchangeBillAppService { get; private set; }
        /// <summary>
        /// 公共
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        private BillType billType { get; }

        public SaleGoodsExchangeBill()
        {
            // Only the exact value "1" marks an opening-period bill; a missing parameter or any
            // other value leaves the flag false.
            var ini = base.Request.QueryString["ini"];
            bool flag = false;
            if (ini == "1")
            {
                flag = true;
            }
            SaleGoodsExchangeBillAppService = base.Resolve<ISaleGoodsExchangeBillAppService>();
            // Bind runs right after Resolve, so every later call on the service acts on sale goods
            // exchange bills.
            SaleGoodsExchangeBillAppService.Bind(BillTypes);
            this.PublicAppService = base.Resolve<IPublicAppService>();
            // Calls to the public service made later in this request, such as NewBill in
            // Initialize, see this flag. Initialize replaces it with the loaded bill's own value
            // when it opens a saved bill.
            PublicAppService._IsIni = flag;
        }

        #region 获取单据title

        /// <summary>
        /// 描述：获取单据title,
        /// </summary>
        /// <returns></returns>
        private string getTitle()
        {
            // A missing parameter is treated as empty, which gives the plain title.
            string ini = base.Request.QueryString["ini"];
            if (ini == null)
            {
                ini = "";
            }
            string title = "销售换货单";
            // 期初单据
            if (ini == "1")
            {
                // With ini=1 the prefix is put in front of the base title, so the page shows
                // 期初未结算销售换货单 instead of 销售换货单.
                title = "期初未结算" + title;
            }
            return title;
        }

        #endregion 获取单据title

        public override void Initialize()
        {
            base.Initialize();
            // There are three outcomes. A positive id with ModifyAuditBill 0 loads the saved bill.
            // Any ModifyAuditBill other than 1 otherwise gets a new bill, so id 5 with
            // ModifyAuditBill 2 still opens a blank bill. ModifyAuditBill 1 leaves Context["Bill"]
            // unset.
            if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                var dto = LoadBill(pageParams.BillNumberId);
                Context["Bill"] = dto;
                // The loaded bill's own opening-period value wins over the one the constructor
                // took from the query string, so a later NewBill in this request follows the bill.
                PublicAppService._IsIni = dto.IsIni;
            }
            else if (pageParams.ModifyAuditBill != 1)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.SALEGOODS_EXCHANGE_VCHTYPE); 
            }

            #region 已审核单据明细中参考单据列表的显示
            // IsShow 1 picks the MyDoubleGrid style and hides the reference-bill list. Any other
            // value picks MyFlexBlock2 and shows it.
            if (pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyDoubleGrid";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            #endregion

            #region 显示商品历史价格查询控件
            this.Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;
            #endregion

            this.Context["title"] = getTitle();
            this.Context["GridReadOnly"] = false;
            this.Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            this.Context["IfSaleGoodsExchangeSerialIn"] = false;
            this.Context["IsPass"] = false;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            this.Context["IfSaleBackSerialIn"] = false;
            this.Context["Costing"] = UserConfigSetting.Costing;
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            this.Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            // Price style and price info are both looked up by the integer value of the bill type.
            this.Context["PriceStyle"] = PublicAppService.GetPriceStyle(Convert.ToInt32(BillType.SALEGOODS_EXCHANGE_VCHTYPE));
            this.Context["RedWordColor"] = string.Empty;
            this.Context["RedWord"] = string.Empty;
            this.Context["PriceInfo"] = PublicAppService.GetPriceInfo(Convert.ToInt32(BillType.SALEGOODS_EXCHANGE_VCHTYPE));
            // Gridtype 1 turns on the tax columns, 2 the discount columns and 4 both. For example,
            // Gridtype 4 sets HasTax and HasDiscount to true, Gridtype 2 sets only HasDiscount,
            // and any other value sets neither.
            this.Context["HasTax"] = (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            this.Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            // The foreign-currency tax and discount flags follow the same Gridtype test, but are
            // true only when foreign currency is also on.
            this.Context["HasCTax"] = (UserConfigSetting.IsForeignCurrency
                                        && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4));
            this.Context["HasCDiscount"] = (UserConfigSetting.IsForeignCurrency
                                            && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4));
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            var priceNameSetUtils = base.Resolve<PriceNameSetUtils>();
            this.Context["PrePrices"] = priceNameSetUtils.GetSalePriceTypeListBill(2);
            // The handling employee can be changed only when the edit setting is on and the
            // current user is not an admin.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee
                                               && !UserInfoSetting.IsAdmin;
            // The currency list comes from the same method the client can call later through ajax,
            // so both give the same data.
            this.Context["Currencies"] = this.GetAccountCurrency();
            this.Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            this.Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            this.Context["IfUseSerial"] = true;
            this.Context["IfUserOM"] = false;
            this.Context["ShowShareFee"] = false;
            this.Context["ShowNoCompleteQty"] = false;
            this.Context["ShowGridComment"] = false;
            this.Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            // The multi-warehouse setting is read under the bill type's number written as a
            // string, and the flag is on only when the stored value is exactly 1.
            this.Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillType.SALEGOODS_EXCHANGE_VCHTYPE).ToString()) == 1;
            this.Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Production date, valid date and goods number each need their user setting and the
            // costing check. Each line makes its own call to AllowDateGoodsnumberCosting.
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // The multi-unit code column shows only when double units are on and the extended
            // entry code is off.
            this.Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
            // These are value=label lists for dropdowns. Goods state 0 is blank and 1 is a gift.
            // Serial printing goes from 0 (no printing) up to 10 serials per line.
            this.Context["PtypeStates"] = "0='',1=赠品";
            this.Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
            this.Context["QueryAtypeVisible"] = true;
            this.Context["QueryAtypeSaleCostVisible"] = false;
            this.Context["PerformanceVisible"] = false;
            this.Context["ShowPrintOrder"] = true;
            this.Context["SerialPrintVisible"] = false;
            this.Context["ShowAuditBillProcess"] = false;
            this.Context["ShowAfterPreference"] = true;
            this.Context["ShowInputMoney"] = true;
            this.Context["BasicUnitVisible"] = false;
            this.Context["BasicUnitNumVisible"] = false;
            // Users without the check-sale-price limit get "****" instead of an empty string,
            // which hides sale prices on the page.
            this.Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            // 期初单据时高度增加
            var ini = base.Request.QueryString["ini"];
            // 设置进销存的单据列表高度
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                // An opening-period bill gets a taller header area (225) and a shorter list (505)
                // with no line, while a normal bill gets 200 and 530 with the line. Both pairs add
                // up to 730.
                this.Context["mminPagehight"] = 225;
                this.Context["mPagehight"] = 505;
                this.Context["isShowLine"] = false;
            }
            else
            {
                this.Context["mminPagehight"] = 200;
                this.Context["mPagehight"] = 530;
                this.Context["isShowLine"] = true;
            }
            // The file-upload limit is named by its full namespace here, but it is the same
            // LimitSetting used above.
            this.Context["LIMIT_BILL_UPLOADFILES"] = TelriDor.Web.Config.LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        #region ajax

        #region public
        /// <summary>
        /// 保存后同步数据交互
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // After a save, the header is rebuilt from the values the client sends back, not
            // started empty.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获取账户币种信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Initialize also calls this method to fill Context["Currencies"].
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取单据上的交易账户的信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 获取单据上的账户的信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取往来单位当年年初余和当期余额
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编码
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取单据上的经手人的信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位账户要使用的账户
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取唯一货位
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 多个商品实时库存&现存量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // This asks for both quantities in one call, passing a fixed false. The two methods
            // below each ask for only one of them.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }

        /// <summary>
        /// 多个商品实时现存量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 多个商品虚拟现存量
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        /// <summary>
        /// 获取单据上的经手人的信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        /// <summary>
        /// 获取商品批号信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }
        /// <summary>
        /// 获取商品价格
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // The page's bill type is passed along with the goods id. GetPtypeUnitInfoByMUID below
            // looks up by goods id and unit id only.
            return PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }

        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        /// <summary>
        /// 是否存在特价促销数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }

        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(
            List<InSearchPTypeListInput> dto,
            BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }

        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 判断是否要求要提示打印或不能打印单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The service takes a status, not a draft flag. Draft 1 maps to status 0, and any
            // other value, such as 0 or 2, maps to status 1.
            int fACheck = 0;
            if (draft == 1)
            {
                fACheck = 0;
            }
            else
                fACheck = 1;

            return PublicAppService.IsPrintTipRequired(billtype, fACheck);
        }
        /// <summary>
        /// 获取往来单位构建条码的编号
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }
        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }
        /// <summary>
        /// 获取价格规则产生的价格依据
        /// </summary>
        /// <param name="param">BID往来单位ID，VID会员类型ID，PTID商品ID，KID仓库ID</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }

        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfoByMUID(int pid, int muid)
        {
            return PublicAppService.GetPtypeUnitInfoByMUID(pid, muid);
        }

        /// <summary>
        /// 商品检索码查询
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The discount is checked against this page's bill type.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// 获取序列号商品信息
        /// </summary>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return this.PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 获取单据协作信息
        /// </summary>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion public

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="saleGoodsExchangeBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SaleGoodsExchangeBillInput saleGoodsExchangeBill)
        {
            // Unlike Save and Pass, Auditing does not catch ValidationException, so such a failure
            // reaches the caller as an exception instead of an error result.
            return SaleGoodsExchangeBillAppService.Auditing(saleGoodsExchangeBill);
        }
        /// <summary>
        /// 保存草稿
        /// </summary>
        /// <param name="saleGoodsExchangeBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        [MethodAuthority(SaleGoodsExchangeBillPagePowerItem.SaveDraft)]
        public BillResultOutput Save(SaleGoodsExchangeBillInput saleGoodsExchangeBill)
        {
            // Only ValidationException is caught. Any other exception propagates to the caller,
            // after the Add log attribute and the SaveDraft authority check on this method.
            try
            {
                return SaleGoodsExchangeBillAppService.Save(saleGoodsExchangeBill);
            }
            catch (ValidationException ex)
            {
                // Errors from all failed objects are merged into one flat list, so the client gets
                // one error result.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="saleGoodsExchangeBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SaleGoodsExchangeBillInput saleGoodsExchangeBill)
        {
            // The id and bill type come from the client's bill, and the operator id comes from the
            // session, not from the client. The auditing provider is resolved anew on each call.
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleGoodsExchangeBill.BillNumberId;
            revokeAuditParams.BillType = saleGoodsExchangeBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        /// <summary>
        /// 判断是否已审核
        /// </summary>
        /// <param name="saleGoodsExchangeBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(SaleGoodsExchangeBillInput saleGoodsExchangeBill)
        {
            // This builds the same parameters as RevokeAuditBill but without the operator id, and
            // only asks whether the bill has audit records.
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = saleGoodsExchangeBill.BillNumberId;
            revokeAuditParams.BillType = saleGoodsExchangeBill.BillType;
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }

        /// <summary>
        /// 获取商品品牌默认折扣率
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="DealBID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }
        /// <summary>
        /// 获取价格跟踪记录开关
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }
        /// <summary>
        /// 获得要打印的特价、促销信息
        /// </summary>
        /// <param name="BillDate">单据日期</param>
        /// <param name="SID">单据标识</param>
        /// <param name="BID">业务伙伴标识（对方单位）</param>
        /// <param name="DealBID">往来单位标识（购货单位）</param>
        /// <param name="VIPID">会员标识</param>
        /// <param name="PID">货品ID</param>
        /// <param name="KID">仓库ID</param>
        /// <param name="UID">操作员ID</param>
        /// <param name="EID">经手人ID</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            return PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        [MethodAuthority(SaleGoodsExchangeBillPagePowerItem.Pass)]
        public BillResultOutput Pass(SaleGoodsExchangeBillInput saleGoodsExchangeBill)
        {
            // Pass handles validation failures the same way as Save, and needs the Pass authority.
            try
            {
                return SaleGoodsExchangeBillAppService.Pass(saleGoodsExchangeBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 单据参数
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public SaleGoodsExchangeBillOutput LoadBill(long billnumberId)
        {
            // Initialize uses this same method to open a saved bill, so the page load and the ajax
            // call give the same output.
            return SaleGoodsExchangeBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// 表格列显隐
        /// </summary>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // Each row of the returned table has a field name in column 0 and a flag in column 1.
            // Only fields in Normallist count, matched exactly. Flag 1 makes the field visible and
            // editable, flag 2 makes it read-only, and an empty or other flag adds nothing. For
            // example, ("qty","2") adds qty as read-only, while ("foo","1") is ignored. A flag
            // that is not a number makes Convert.ToInt32 throw.
            var result = new FxGridColumnsConfigCollection();
            var dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // This setting is used only when the service returns no table.
            var isPtypeVirtualStock = UserConfigSetting.PtypeVirtualStock;
            var Normallist = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,remarks,accountqty,virtualstockqty".Split(',').ToList();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var fieldname = dt.Rows[i][0].ToString();
                    var flag = dt.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(flag))
                    {
                        var flag_convert = Convert.ToInt32(flag);
                        if (Normallist.Contains(fieldname))
                        {
                            if (flag_convert == 1)//可见编辑
                            {
                                result.Add(fieldname, DatafieldStatus.Visible, DatafieldStatus.Editable);
                            }
                            else if (flag_convert == 2)//可见
                            {
                                result.Add(fieldname, DatafieldStatus.ReadOnly, DatafieldStatus.Editable);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no stored configuration, the only change made is hiding the virtual stock
                // column when virtual stock is turned off. All other columns keep their defaults.
                if (!isPtypeVirtualStock)
                {
                    result.AddVisible("virtualstockqty", false);
                }
            }
            return result;
        }

        [WebMethod]
        public ICallUpStreamDto LoadSourcBill(CallUpSourceBillInput input)
        {
            // The upstream-bill manager is resolved with an anonymous object carrying the input,
            // then Execute builds the source bill data that is returned.
            var api = base.Resolve<ICallUpStreamBillManager>(new { input });
            var entity = api.Execute();
            return entity;
        }
        /// <summary>
        /// 获取退货单匹配单据列表
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="dealbid"></param>
        /// <param name="pid"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable LoadBackBillRefer(int billtype, int dealbid, int pid, string serial)
        {
            return PublicAppService.LoadBackBillRefer(billtype, dealbid, pid, serial);
        }
        /// <summary>
        /// 获取保质期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
        /// <summary>
        /// 获取单据基本信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The flag on the shared service must be set before NewBill, or NewBill runs with
            // whatever value the constructor or an earlier call left. A missing IsIni means a
            // normal bill.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 获取上下张单据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing values default to bill id -1, direction 1 and a normal bill. The direction
            // is read from the key "falg" exactly as written, so the client must send that key.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var flag = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, flag, IsIni);
        }

        #endregion ajax
    }
}
