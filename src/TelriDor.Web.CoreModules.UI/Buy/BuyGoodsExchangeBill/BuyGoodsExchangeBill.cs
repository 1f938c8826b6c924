/*
 * Serves the purchase goods exchange bill page: the constructor resolves two application services,
 * and Initialize loads or creates the bill and fills Context with the flags and settings the page
 * renders from. Most web methods hand their arguments to PublicAppService, often adding this
 * page's bill type. Save, Auditing, Pass and LoadBill go to BuyGoodsExchangeBillAppService
 * instead. The shared PublicAppService._IsIni flag comes from the "ini" query value in the
 * constructor; Initialize overwrites it when a bill is loaded, and GetNewBillData overwrites it
 * from its parameter, so which one ran last decides the flag. GridColumnsConfig turns a per-user
 * permission table into read-only or hidden grid columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.CallUpStreamBill;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyGoodsExchangeBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using System.Linq;
using System.Collections.Generic;
using TelriDor.Web.Models.Auditing;
using System.Data;
using TelriDor.Web.BillPublicService.Auditing;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyGoodsExchangeBill
{
    /// <summary>
    /// 采购换货单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BuyGoodsExchangeBillLimitValidator), BuyGoodsExchangeBillPagePowerItem.SeePage)]
    public class BuyGoodsExchangeBill : BillBaseController<BuyGoodsExchangePageParams>,IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Fixed bill type for this page. It is bound to the exchange bill service and passed
            // to many service calls. Some methods use the same enum value directly rather than
            // this property.
            get { return BillType.BUYGOODS_EXCHANGE_VCHTYPE; }
        }
        /// <summary>
        /// 采购换货单AppService
        /// </summary>
        public IBuyGoodsExchangeBillAppService BuyGoodsExchangeBillAppService { get; }

        /// <summary>
        /// 统一服务
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Init
        /// </summary>
        public BuyGoodsExchangeBill()
        {
            // QueryString returns null when "ini" is absent, and null never equals "1", so a
            // missing value leaves the flag false.
            string ini = Request.QueryString["ini"];
            bool _IsIni = false;
            if (ini == "1")
            {
                _IsIni = true;
            }
            // Bind gets this page's bill type before any web method calls the exchange bill
            // service.
            BuyGoodsExchangeBillAppService = Resolve<IBuyGoodsExchangeBillAppService>();
            BuyGoodsExchangeBillAppService.Bind(this.BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            // The flag is stored on the shared service instance, so NewBill calls made later by
            // this object run with it set. Initialize and GetNewBillData can replace it.
            PublicAppService._IsIni = _IsIni;
        }

        /// <summary>
        /// Builds the page title from the same "ini" query value the constructor reads.
        /// </summary>
        private string getTitle()
        {
            string ini = Request.QueryString["ini"];
            // A missing query value is turned into an empty string, so it gets the unprefixed
            // title.
            if (ini == null)
            {
                ini = "";
            }
            string title = "采购换货单";
            // Only the exact value "1" adds the prefix. For example, ?ini=1 gives the prefixed
            // title, while ?ini=0, ?ini=true or no value give the plain one.
            if (ini == "1")
            {
                title = "期初未结算" + title;
            }

            return title; 
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Initialize()
        {
            // The base class runs first, because it sets up pageParams, which the branches below
            // read.
            base.Initialize();
            #region 一次加载完成所有的表头数据 须单号（传单号则为查单子）
            // Null page parameters and a BillNumberId of zero or less both give a new blank bill.
            // Only a positive id loads an existing bill.
            if (base.pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYGOODS_EXCHANGE_VCHTYPE);
            }
            else if (base.pageParams.BillNumberId > 0)
            {
                // Goes through the same LoadBill web method the client can call, so the page
                // starts with the same data as a later reload.
                var bindBillResult = LoadBill(base.pageParams.BillNumberId);
                Context["Bill"] = bindBillResult;
                // The loaded bill's own IsIni value replaces the flag taken from the query string,
                // so the stored bill decides which mode later service calls use.
                this.PublicAppService._IsIni = bindBillResult.IsIni;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.BUYGOODS_EXCHANGE_VCHTYPE);
            }
            #endregion

            // IsShow equal to 1 gives the double-grid layout with isshow false. Any other value,
            // or null parameters, gives the default layout.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyDoubleGrid";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            Context["title"] = getTitle();
            Context["historybuyprice"] = LimitSetting.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW;
            Context["GridReadOnly"] = false;
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // The value is the negation of the setting: multi-select is on only when that setting
            // is off.
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)this.BillTypes);
            var s = base.Resolve<PriceNameSetUtils>();
            Context["PrePrices"] = s.GetBuyPriceTypeListBill(2);//获取PrePrices
            Context["IsPass"] = false;
            // Gridtype 1 shows tax columns, 2 shows discount columns, and 4 shows both. Any other
            // value shows neither.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            // The currency variants use the same Gridtype test, and in addition need foreign
            // currency to be enabled.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);

            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            // Calls this class's own GetAccountCurrency web method, so the page starts with the
            // same list the client can fetch later.
            Context["Currencies"] = GetAccountCurrency();
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)this.BillTypes);
            // True only when bill employee editing is enabled and the current user is not an
            // admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;//单据是否可以更改经手人
            // Users with the cost-price permission get an empty string; all other users get a
            // fixed masked string instead of the price.
            Context["BillSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            Context["IfUseSerial"] = UserConfigSetting.mngSerial;
            // The multi-stock setting is looked up by the numeric bill type written as a string.
            // Only a stored value of 1 turns it on.
            Context["IfUseMulKtype"] = (MulStockSetting.Setting.GetValue<int>(((int)BillType.BUYGOODS_EXCHANGE_VCHTYPE).ToString()) == 1);
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Produce date, valid date and goods number columns each need both the user setting
            // and the service's AllowDateGoodsnumberCosting check to be true.
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;
            Context["SerialDropDown"] = TelriDor.Web.BillPublicService.Common.Dto.SerialPrintDto.GetSerialPrint();
            // Both unit-code flags are always false on this page.
            Context["BasicUnitVisible"] = false;//首营商品同名同规格同单位只能有一个条码的情况，单位是基本单位/辅助单位的条码
            Context["BasicUnitNumVisible"] = false;//首营商品同名同规格同单位只能有一个条码的情况，单位是基本单位/辅助单位的条码
            Context["IsUserTransport"] = UserConfigSetting.UseTransport;
            //区分页面参数
            string ini = Request.QueryString["ini"];
            // This uses the same test as getTitle, so the prefixed title always comes with the
            // 500/220 height and no bottom bar. Every other value gives 520/200 with the bar.
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                Context["mPagehight"] = 500;//页面高度
                Context["mminPagehight"] = 220;//页面最小高度
                Context["isShowLine"] = false;//底部是否显示黄色操作条
            }
            else
            {
                Context["mPagehight"] = 520;
                Context["mminPagehight"] = 200;
                Context["isShowLine"] = true;
            }

            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        /// <summary>
        /// 更新表头返回字段值
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Passes the saved header back to NewBill together with this page's bill type, so the
            // client gets fresh header values after a save.
            return PublicAppService.NewBill(this.BillTypes, refreshparams);
        }

        #region 实现IBillPages(采购换货单配置Dto)

        #region 单据运行配置获取
        /// <summary>
        /// 现金类科目的币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Called both by Initialize and directly by the client.
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取往来单位的采购员信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }
        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        #endregion

        #region 列表数据源获取

        /// <summary>
        /// 根据商品编码取得其信息（常用功能调用）
        /// </summary>
        /// <param name="dto">查询条件DTO</param>
        /// <param name="param">当前单据的上下文信息</param>
        /// <returns>商品详细信息DTO</returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The current bill header goes with the lookup, so the service can resolve the product
            // data against this bill's context.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        /// <summary>
        /// 返回现金类科目信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {

            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }

        /// <summary>
        /// 商品价格
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        #endregion

        #region 表头方法
        /// <summary>
        /// 返回商品单位&当前商品所有单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Always passes this page's bill type; the client supplies only the product id.
            return PublicAppService.GetPtypeUnitInfo(pid, BillType.BUYGOODS_EXCHANGE_VCHTYPE);
        }

        /// <summary>
        /// 获取往来单位的应收账款，应付账款
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 根据配置生成单据号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 草稿时返回打印提示不提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Turns the draft flag around before passing it on. For example, draft 1 gives 0,
            // while draft 0 or any other value gives 1.
            int bs = 0;
            if (draft == 1)
                bs = 0;
            else
                bs = 1;
            return PublicAppService.IsPrintTipRequired(billtype, bs);
        }



        /// <summary>
        /// 获取客户编码
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }
        /// <summary>
        /// 获取往来单位的经手人
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        #endregion



        #region 商品方法
        /// <summary>
        /// 往来单位 -  单子
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }


        /// <summary>
        /// 获取商品库存数量、可用量、不含税成本价三个数值
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓库ID</param>
        /// <param name="itemid">多属性ID</param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            // When the client omits billtype, the default 0 is passed through unchanged, not this
            // page's bill type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }

        /// <summary>
        /// 返回商品的上次采购价，历史最低采购价和零售价
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // The fixed false argument is passed on every call from this page.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }
        /// <summary>
        /// 返回商品的历史价格信息
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);

        }
        /// <summary>
        /// 记载生产日期、失效日期、批号
        /// </summary>
        /// <param name="param"></param>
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
        #endregion
        /// <summary>
        /// 自定义表头数据
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }


        /// <summary>
        /// 获取联系人经手人
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 查询商品的序列号明细
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }

        /// <summary>
        /// 通过单个商品编码,商品ID, 修改单位ID,带出单位，基本量等数据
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
        /// 根据输入查询出对应的编码
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 检验折扣
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The discount is checked against this page's bill type, not a client value.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// GetSerialPtypeData (查询序列号商品)
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }

        /// <summary>
        /// 设置单据辅助选项
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 获取智能调价开关是否打开
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // The client's BID goes to the service unchanged.
            return PublicAppService.GetPriceTrackEnable(BID);
        }
        #endregion

        #region 一次性单据全部保存
        /// <summary>
        /// 单据审核接口
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(BuyGoodsExchange_SaveBillInput buyBill)
        {
            // There is no ValidationException handler here, unlike Save and Pass, so such an
            // exception reaches the caller without being turned into a result.
            return this.BuyGoodsExchangeBillAppService.Auditing(buyBill);
        }


        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [MethodAuthority(BuyGoodsExchangeBillPagePowerItem.SaveDraft)]
        [WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(BuyGoodsExchange_SaveBillInput buyBill)
        {
            // The SaveDraft authority is checked by BuyGoodsExchangeBillLimitValidator. A bill
            // with a positive id needs the modify permission; a new bill needs the bill
            // permission.
            try
            {
                return this.BuyGoodsExchangeBillAppService.Save(buyBill);
            }
            catch (ValidationException validEx)
            {
                // Every failed object's Errors are flattened into one list, which AsResult wraps
                // as the return value, so the client gets all messages at once. Any other
                // exception type still reaches the caller.
                return validEx.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 撤回审核单据
        /// </summary>
        /// <param name="buyGoodsExchangeBillBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(BuyGoodsExchange_SaveBillInput buyGoodsExchangeBillBill)
        {
            // The bill id and type come from the client, but the employee id comes from the
            // session.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = buyGoodsExchangeBillBill.BillNumberId;
            revokeAuditParams.BillType = buyGoodsExchangeBillBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            // The auditing provider is resolved on each call, not kept in a field.
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }
        [WebMethod]
        public bool IsContainAudit(BuyGoodsExchange_SaveBillInput buyGoodsExchangeBillBill)
        {
            // Builds the same parameters as RevokeAuditBill, but without the session employee id.
            var revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = buyGoodsExchangeBillBill.BillNumberId;
            revokeAuditParams.BillType = buyGoodsExchangeBillBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }
        /// <summary>
        /// 返回商品单虚库存量（商品ID，仓库ID进行匹配）
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 单据过账接口
        /// </summary>
        /// <param name="buyBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        [MethodAuthority(BuyGoodsExchangeBillPagePowerItem.Pass)]
        public BillResultOutput Pass(BuyGoodsExchange_SaveBillInput buyBill)
        {
            try
            {
                // Uses the same error flattening as Save. The Pass authority maps to the pass
                // permission in the limit validator.
                return BuyGoodsExchangeBillAppService.Pass(buyBill);
            }
            catch (ValidationException validEx)
            {
                return validEx.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 读取单据入口
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public BuyGoodsExchange_LoadBillOutput LoadBill(long billnumberId)
        {
            // Used by Initialize when it opens an existing bill, and also exposed to the client.
            return BuyGoodsExchangeBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 商品表格字段权限控制
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var result = new FxGridColumnsConfigCollection();
            // The result is a table of rows that each hold a control name in column 0 and a
            // permission code in column 1, filtered by this grid's config id and the session
            // employee.
            var gridVisibleControlRight = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // The column list is a List, so Contains below matches whole names only. For example,
            // "qty" matches qty and not mqty or floatqty.
            var col = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,tax,nmtaxprice,ntaxtotal,total,discounttotal,ntaxmoney,taxmoney,taxtotal,comment,afterpreference,accountqty".Split(',').ToList();
            // A null table gives an empty collection, so every column keeps its default state.
            if (gridVisibleControlRight != null)
            {
                for (int i = 0; i < gridVisibleControlRight.Rows.Count; i++)
                {
                    string controlName = gridVisibleControlRight.Rows[i][0].ToString();//控件名称
                    string controlVAR = gridVisibleControlRight.Rows[i][1].ToString();//控件授权
                    // Rows with an empty code are skipped. A non-numeric code makes
                    // Convert.ToInt32 throw, which ends the whole method.
                    if (!string.IsNullOrEmpty(controlVAR))
                    {
                        int value = Convert.ToInt32(controlVAR);//1 只读  2 隐藏
                        // Names not in the list are ignored even when the table has a code for
                        // them.
                        if (col.Contains(controlName))
                        {
                            // Code 1 makes a column read-only. Code 2 hides it, with ReadOnly as
                            // the second status. For example, a row ("tax", "2") hides tax. Other
                            // codes add nothing.
                            if (value == 1)
                            {
                                result.Add(controlName, DatafieldStatus.ReadOnly, DatafieldStatus.ReadOnly);
                            }
                            else if (value == 2)
                            {
                                result.Add(controlName, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion


        #region 上游单据

        /// <summary>
        /// 获取上一张有效单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public ICallUpStreamDto LoadSourcBill(CallUpSourceBillInput input)
        {
            // The input is passed to the container inside an anonymous object, and the resolved
            // manager's Execute does the lookup.
            return Resolve<ICallUpStreamBillManager>(new { input }).Execute();
        }
        #endregion

        #region IPageAction
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
        /// <summary>
        /// 重置单据完成回调事件
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The flag is set before NewBill, so a reset keeps the mode the client sends. A
            // missing IsIni key resets it to false.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(this.BillTypes);
        }

        /// <summary>
        /// 获取上一张以及下一张单据信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to id -1, direction flag 1 and IsIni false. The key "falg" is
            // read as spelled, so the client must send that exact name.
            var lastBillNumberID = param.GetValue<long>("billNumberID", -1);//获取当前单据号
            var falg = param.GetValue<int>("falg", 1);
            bool _IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(this.BillTypes, lastBillNumberID, falg, _IsIni);
        }
        #endregion
    }
}
