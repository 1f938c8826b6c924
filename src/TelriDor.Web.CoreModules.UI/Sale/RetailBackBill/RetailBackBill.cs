/*
 * Serves the retail return bill page. At page start it fills a Context bag with the bill to show
 * and many flags taken from user, limit and stock settings. It also exposes web methods that the
 * page calls later. Nearly every web method hands its arguments to the shared public bill service,
 * adding this page's bill type where the service takes one. Saving, passing, auditing and loading
 * go to the retail return application service, which is bound to the bill type once in the
 * constructor before any of them can run. Save and Pass turn validation exceptions into a result
 * object, and revoking or checking audit goes through an auditing provider resolved on each call.
 */
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using Galbenia.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CommonModules.CallUpStreamBill;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using System.Data;
using System.Linq;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.UI.Sale.RetailBackBill
{
    /// <summary>
    /// The page needs a logged-in user and is checked by the given limit validator against the
    /// see-page power item; Save and Pass add their own method-level power items on top of this
    /// page-level check.
    /// </summary>
    [NeedLogin]
    [TelriDor.Web.Core.Operator.Power.AuthorityProvider(typeof(RetailBackBillLimitValidator), RetailBackBillPagePowerItem.SeePage)]
    public class RetailBackBill : BillBaseController<RetailBackPageParams>, IBillPages, IGridConfigColumns
    {
        //单据类型
        public BillType BillTypes
        {
            // Fixed to the retail return type; every member below that reads BillTypes gets this
            // one value.
            get { return Models.BillType.RetailBackBill; }
        }
        //应用服务
        public IRetailBackBillAppService RetailBackBillAppService { get; }
        //单据服务
        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }
        /// <summary>
        /// Both services are get-only properties, so this constructor is the only place they are
        /// assigned, and they live as long as this page instance.
        /// </summary>
        public RetailBackBill()
        {
            this.RetailBackBillAppService = this.Resolve<IRetailBackBillAppService>();
            // Binding happens here, ahead of every use of the application service in this class,
            // and once per page instance.
            this.RetailBackBillAppService.Bind(BillTypes);  //肯定调用1次
            this.PublicAppService = this.Resolve<IPublicAppService>();
        }
        /// <summary>
        /// 获取零售品牌折扣
        /// </summary>
        /// <param name="PID"></param>
        /// <param name="DealBID"></param>
        /// <returns></returns>
        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            // The product and dealing-unit ids go to the shared service unchanged, and its
            // discount is returned as is.
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }
        public override void Initialize()
        {


            // The base initialization runs before pageParams is read below.
            base.Initialize();
            //初始化单据数据
            if (pageParams.BillNumberId > 0)
            {
                // A positive BillNumberId opens an existing bill through LoadBill, the same method
                // the page can also call as a web method; zero or a negative id builds a fresh
                // retail return bill from the bill type alone.
                Context["Bill"] = this.LoadBill(this.pageParams.BillNumberId);
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(Models.BillType.RetailBackBill);
            }

            // Only IsShow equal to 1 selects the first style with isshow false; any other value,
            // including 0, gives the second style with isshow true.
            if ((this.pageParams).IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;

            }
            //历史成交价查看权限
            Context["historysaleprice"] = LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;
            //参数设置
            Context["GridReadOnly"] = false;
            // Each setting-based flag is copied into Context once, at initialization; a later
            // change to the setting does not change the value already stored here.
            Context["IsMngSerial"] = UserConfigSetting.mngSerial;
            Context["IsPosBill"] = false;
            // The minimum and maximum DateTime values leave the date range open at both ends.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            Context["IsPass"] = false;
            Context["IfSaleBackSerialIn"] = false;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["Costing"] = UserConfigSetting.Costing;
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            // MultiSelect is the inverse of the same-product multi-barcode setting: when that
            // setting is on, MultiSelect is false.
            Context["MultiSelect"] = !UserConfigSetting.sameptypebtypesupportmulbarcode;
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)TelriDor.Web.Models.BillType.RetailBackBill);
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)Models.BillType.RetailBackBill);
            // Gridtype picks the grid columns: 2 or 4 turns on discount and 1 or 4 turns on tax,
            // so 4 shows both and, for example, 3 shows neither; VIP card additionally needs VIP
            // management.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasVipCard"] = (UserConfigSetting.UseVipManage && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4));
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            // The foreign-currency forms of tax and discount follow the same Gridtype rule but
            // also need IsForeignCurrency; with Gridtype 1 and no foreign currency, HasTax is true
            // and HasCTax is false.
            Context["HasCTax"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = UserConfigSetting.IsForeignCurrency && (UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//多账套
            //预设价格
            var priceNameSetUtils = this.Resolve<PriceNameSetUtils>();
            // The resolved utility supplies the preset sale price types for the bill, and its
            // argument is passed unchanged.
            Context["PrePrices"] = priceNameSetUtils.GetSalePriceTypeListBill(2);
            // Changing the employee on the bill is allowed only when the setting is on and the
            // current user is not an administrator.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            
      
            // The currency list comes from the same method the page can call later as a web
            // method, so both read the same service call.
            Context["Currencies"] = GetAccountCurrency();
            Context["ShowStockInDeadline"] = UserConfigSetting.UseOnShelves;
            Context["IfUserOM"] = false;
            Context["ShowShareFee"] = false;
            Context["ShowNoCompleteQty"] = false;
            Context["ShowGridComment"] = true;
            //是否填制运费
            Context["IsUserTransport"] = false;
            //是否使用仓位
            Context["IfUseMulKtype"] = MulStockSetting.Setting.GetValue<int>(((int)BillType.RetailBackBill).ToString()) == 1;
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace;
            //自由
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            //批次
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            //效期
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            //批号
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            //是否使用辅助计量单位
            Context["ShowGridMUnitCode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;

            //商品状态下拉列表项维护
            Context["PtypeStates"] = "0=,1=赠品";
            //双计量是否使用辅助计量单位
            Context["IfUsePAssistantUnit"] = UserConfigSetting.DoubleUnit && UserConfigSetting.IfUsePAssistantUnit;

            Context["IsAccountQtyVisible"] = UserConfigSetting.PtypeAccountqty;

            //是否显示虚类待提数量/默认仓库可用量
            Context["IsVirtualStockQtyVisible"] = UserConfigSetting.PtypeVirtualStock;
            // Same expression as ShowGridMUnitCode: both are true only with double units on and
            // the extended entry code off.
            Context["showcode"] = UserConfigSetting.DoubleUnit && !UserConfigSetting.IfUseEntryCodeEXT;

            // The read-only and visibility flags from here on are fixed values on this page, not
            // read from settings.
            Context["PriceReadOnly"] = false;
            Context["DiscountPriceReadOnly"] = false;
            Context["DiscountTotalReadOnly"] = false;
            Context["EtypeReadonly"] = false;
            Context["EtypeVisible"] = true;
            Context["AllowLendToSale"] = false;
            // Dropdown text is a comma-separated list of value=label pairs, with values 0 through
            // 10.
            Context["SerialDropDown"] = "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";

            Context["QueryAtypeVisible"] = true;
            //是否显示查询现金银行账户的实际成本
            Context["QueryAtypeSaleCostVisible"] = false;
            //零售参数设置是否有关闭按钮
            Context["CloseVisible"] = false;
            Context["PerformanceVisible"] = false;
            Context["ShowExpressPrint"] = false;
            Context["ShowPrintOrder"] = true;
            //是否显示串码打印
            Context["SerialPrintVisible"] = false;
            //是否显示审核全流程
            Context["ShowAuditBillProcess"] = false;
            Context["ShowAfterPreference"] = true;
            //是否显示收款与找零
            Context["ShowInputMoney"] = true;
            //是否显示基本单位
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            //附件上传文件大小限制
            Context["LIMIT_BILL_UPLOADFILES"] = TelriDor.Web.Config.LimitSetting.LIMIT_BILL_UPLOADFILES;

            //修改批发价权限 2019-06-05 根据前后版本一致性修改
            Context["BillSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
        }
        /// <summary>
        /// 保存后刷新页面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the next blank bill of this page's type, passing the header the page sends
            // after a save; Initialize uses the overload that takes only the bill type.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获取账户币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            // Initialize also calls this method to fill Currencies, so both paths give the same
            // service result.
            return PublicAppService.GetAccountCurrency();
        }
        /// <summary>
        /// 初始化单据打印例外提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // draft 1 maps to status 0, and every other draft value, such as 0 or 2, maps to
            // status 1; the bill type is passed on unchanged with that status.
            int status = 0;
            if (draft == 1)
            {
                status = 0;
            }
            else
            {
                status = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, status);
        }
        /// <summary>
        /// 查询商品获取商品详细信息
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // Product details are returned straight from the service for the chosen search input.
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        /// <summary>
        /// 获取促销政策
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// 商品录入 
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            // The current bill header is passed alongside the entered product rows, so the service
            // receives both together.
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }
        /// <summary>
        /// 选择商品后获取多账户信息数据
        /// </summary>
        /// <param name="billNumberID"></param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            // Unlike GetPtypeUnitInfo, the bill type here comes from the caller, not from
            // BillTypes.
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 选择账户获取账户的信息
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // The bill type again comes from the caller rather than from this page's BillTypes.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        /// <summary>
        /// 调入客户资金信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // All four ids and the caller's bill type are forwarded unchanged.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }
        /// <summary>
        /// 填充物料编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }
        /// <summary>
        /// 根据BID,EID查找当前客户的经手人类型是否为零售
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            // Both the dealing-unit id and the employee id are forwarded; the result is the
            // service's employee data as is.
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        /// <summary>
        /// 填充客户名称
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);

        }
        /// <summary>
        /// 根据PID，BID查找当前客户商品的客户编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            // The result is an untyped hash object passed straight from the service.
            return PublicAppService.GetCustomerCode(bid, pid);
        }
        /// <summary>
        /// 获取唯一货位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = BillType.NOT_VCHTYPE)
        {
            // Callers that omit billtype get NOT_VCHTYPE as the default, not this page's bill
            // type.
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        /// <summary>
        /// 获取商品库存量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Differs from MultGoodsStocksQTY below in the service method it calls and in the
            // fixed false passed as the second argument.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList,false);
        }

        /// <summary>
        /// 获取商品库存量-业务单据调用
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns>list? (为null时，不存在此ptype)</returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }

        /// <summary>
        /// 经手人手工录入
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            // Used for manual employee entry; the id is forwarded unchanged.
            return PublicAppService.GetEmployeeInfo(eid);
        }
        /// <summary>
        /// 双击填充保质期、批次、批号
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }
        /// <summary>
        /// 根据商品ID获得历史信息
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }
        /// <summary>
        /// 商品计量单位信息
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // This page's bill type is added to the pid; GetPtypeUnitInfoByMUID below sends no
            // bill type.
            return PublicAppService.GetPtypeUnitInfo(pid, this.BillTypes);
        }
        /// <summary>
        /// 通过pid查询串码信息
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 通过账户名称查询是否存在子账户
        /// </summary>
        /// <param name="aids"></param>
        /// <param name="afullnames"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            // Parameters and result are untyped hash objects passed through without inspection.
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }
        /// <summary>
        /// 获取vip信息
        /// </summary>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }
        /// <summary>
        /// 辅单位选择获取已有计量单位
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
        /// 加载页面下拉选项
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // The type id and type name are forwarded as given, and the service's result is
            // returned as a plain object.
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 商品录入
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            // The typed input code is forwarded unchanged, and the list of matching codes is
            // returned as is.
            return PublicAppService.GetPTypeCode(inputCode);
        }
        /// <summary>
        /// 判断折扣是否在用户设置的批发折扣范围内
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The discount is checked against this page's bill type, taken from BillTypes rather
            // than from the caller.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        /// <summary>
        /// 获取单据辅助信息：车辆，订单
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The same assist object type goes in and comes back, filled by the service.
            return PublicAppService.GetBillAssist(billAssist);
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        /// <param name="BID"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            // The dealing-unit id is forwarded, and the service's integer result is returned
            // unchanged.
            return PublicAppService.GetPriceTrackEnable(BID);
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(RetailBackBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(RetailBackBillInput saleBill)
        {
            // Only ValidationException is caught; any other exception propagates to the caller.
            try
            {
                return this.RetailBackBillAppService.Save(saleBill);
            }
            catch (ValidationException ex)
            {
                // Each exception object carries its own error list; SelectMany flattens them into
                // one list, so two objects with one and two errors give three results, which
                // AsResult turns into the returned output.
                List<ValidationResult> validationResults = ex.Objects.SelectMany(i => i.Errors).ToList();
                return validationResults.AsResult();
            }
        }
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="rbackBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(RetailBackBillInput rbackBill)
        {
            // No try block here, so a validation exception is not turned into a result as it is in
            // Save and Pass.
            return this.RetailBackBillAppService.Auditing(rbackBill);
        }
        /// <summary> 获取商品库存量
        /// （只有虚仓的ptypeList
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Only the virtual-stock quantities are requested for the given rows.
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }

        /// <summary>
        /// 服务直客结账
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(RetailBackBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(RetailBackBillInput saleBill)
        {
            // Same conversion of validation errors into a result as in Save.
            try
            {
                return this.RetailBackBillAppService.Pass(saleBill);
            }
            catch (ValidationException ex)
            {
                List<ValidationResult> validationResults = ex.Objects.SelectMany(i => i.Errors).ToList();
                return validationResults.AsResult();
            }
        }
        /// <summary>
        /// 撤销审核
        /// </summary>
        /// <param name="retailBackBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(RetailBackBillInput retailBackBill)
        {
            // Only the bill id, the type and the employee id are filled; the EID is taken from the
            // session rather than from the posted bill.
            var revokeAuditing = new RevokeAuditParams();
            revokeAuditing.BillnumberID = retailBackBill.BillNumberId;
            revokeAuditing.BillType = retailBackBill.BillType;
            revokeAuditing.EID = SessionManager.EID;
            // The auditing provider is resolved anew on each call rather than held in a field.
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditing);
        }
        /// <summary>
        /// 是否含有审核流程
        /// </summary>
        /// <param name="retailBackBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(RetailBackBillInput retailBackBill)
        {
            // Builds the same parameter object as RevokeAuditBill but leaves EID unset.
            var revokeAuditing = new RevokeAuditParams();
            revokeAuditing.BillnumberID = retailBackBill.BillNumberId;
            revokeAuditing.BillType = retailBackBill.BillType;
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditing);
        }
        /// <summary>
        /// 读取单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public RetailBackBill_LoadBillDto LoadBill(long billnumberId)
        {
            // Initialize calls this method too when the page opens with a positive bill id.
            return RetailBackBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        /// 设置权限
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            // The collection starts empty and is returned empty when the service returns no table.
            FxGridColumnsConfigCollection configs = new FxGridColumnsConfigCollection();
            // Each row holds a control key in column 0 and a visibility code in column 1, both
            // read as text.
            var controlsRightList = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            //经手人所见即所得、商品名称所见即所得、启用批发折扣
            var billRelationShipColumns = "conversionrelationship,efullname,posusercode,posfullname".Split(',').ToList();
            // Only the four keys in the list above are configured; rows for any other key are read
            // but add nothing.
            if (controlsRightList != null)
            {
                for (int i = 0; i < controlsRightList.Rows.Count; i++)
                {
                    var controlKey = controlsRightList.Rows[i][0].ToString();
                    var visible = controlsRightList.Rows[i][1].ToString();
                    // Empty or null visibility text skips the row; a non-numeric value makes
                    // Convert.ToInt32 throw a FormatException.
                    if (!string.IsNullOrEmpty(visible))
                    {
                        var visiblevalue = Convert.ToInt32(visible);
                        //特殊处理
                        if (billRelationShipColumns.Contains(controlKey))
                        {
                            // Code 1 adds the column as visible in both states and code 2 as
                            // hidden in the first and visible in the second; any other code, such
                            // as 0, adds no entry, so a row efullname,2 yields Hidden/Visible.
                            if (visiblevalue == 1)
                            {
                                configs.Add(controlKey, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (visiblevalue == 2)
                            {
                                configs.Add(controlKey, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            return configs;
        }
        /// <summary>
        /// 调入原单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        public ICallUpStreamDto LoadSourcBill(CallUpSourceBillInput input)
        {
            // The input is handed to resolution as the Input property of an anonymous object, and
            // Execute then runs the manager once.
            var manager = Resolve<ICallUpStreamBillManager>(new { Input = input });
            return manager.Execute();
        }
        /// <summary>
        /// 参照原单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable LoadBackBillRefer(int billtype, int dealbid, int pid,string serial)
        {
            DataTable dt = new DataTable();
            // Returns the table the service builds for the bill type, dealing unit, product and
            // serial.
            dt = PublicAppService.LoadBackBillRefer(billtype, dealbid, pid,serial);
            return dt;
        }
        /// <summary>
        /// 获取商品可用天数保质期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            // Returns the service's day count for the product unchanged.
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
        /// <summary>
        /// 获取增加的单据数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            //如果是初始化单据，则需要设置
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            // IsIni defaults to false when the key is missing; the value is stored on the shared
            // service instance before NewBill is called and stays set there afterwards.
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 上一张/下一张单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the bill id, 1 for the direction and false for
            // IsIni, and the direction is read from the key falg; a request carrying only
            // billNumberID 25 therefore asks for direction 1, the next bill, outside
            // initialization.
            var BillNumberID = param.GetValue("billNumberID", -1L);
            var flag = param.GetValue("falg", 1);//-1 上一张 0 第一张 1 下一张 
            var isini = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, BillNumberID, flag, isini);
        }
        /// <summary>
        /// 调出明细
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // The request object is forwarded unchanged, and the service's detail list is returned
            // as is.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
    }
}
