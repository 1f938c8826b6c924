/*
 * Serves the retail sale bill page. The constructor resolves the retail bill application service,
 * binds it to the retail sale bill type and resolves the shared public bill service. Initialize
 * fills the page Context with permission flags, display switches taken from user configuration,
 * and the bill to show: a stored bill when the page parameters carry a positive bill id, otherwise
 * a new bill from the public service. The web methods called from the page forward either to the
 * retail service (save, pass, audit, load, promotion) or to the public service for goods, price,
 * stock, account and staff lookups. Save, Pass and SaveBeforePromoteData turn validation
 * exceptions into error results rather than throwing, and GridColumnsConfig turns per-column
 * rights rows into grid column states.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
namespace TelriDor.Web.CoreModules.UI.Sale.RetailBill
{
    /// <summary>
    /// 连锁零售单据控制器。
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(RetailBillLimitValidator), RetailBillPagePowerItem.SeePage)]//权限
    public class RetailBill : BillBaseController<RetailBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// 获取一个单据类型。
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                // Each read returns the same fixed retail sale type. The constructor binds the
                // retail service to it, and NewBill, GetPtypeUnitInfo, CheckDiscount and the
                // previous/next lookup pass it along, so changing it changes the bill kind all of
                // them work on.
                return BillType.RETAILSALE_VCHTYPE;
            }
        }
        /// <summary>
        /// 零售单帐模型后台应用层
        /// </summary>
        public IRetailBillAppService RetailBillAppService { get; }
        /// <summary>
        /// 公共接口
        /// </summary>
        public IPublicAppService PublicAppService { get; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RetailBill()
        {
            // Bind runs right after the service is resolved, before any web method on this
            // controller can use it, so the retail service has been told the bill type before any
            // call reaches it.
            RetailBillAppService = this.Resolve<IRetailBillAppService>();
            RetailBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }
        /// <summary>
        /// 初始化。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Permission flags are copied into the page context under the keys the page script
            // reads. Values are taken from the limit settings when the page initializes.
            Context["retailbillbill"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_BILL;
            Context["retailbillpass"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_PASS;
            Context["retailbillview"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_VIEW;
            Context["retailbillload"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_LOAD;
            Context["historysaleprice"] = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPEHISTORYPRICE_VIEW;
            // A missing page parameters object means a blank retail bill.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.RETAILSALE_VCHTYPE);
            }
            else
            {
                // Only a positive id loads a stored bill. An id of 0 or -1 falls through to a new
                // bill, the same as having no parameters.
                if (pageParams.BillNumberId > 0)
                {
                    long _BillNumberId = pageParams.BillNumberId;
                    // Reuses this controller's LoadBill web method, which forwards to the retail
                    // service.
                    var result = LoadBill(_BillNumberId);
                    Context["Bill"] = result;

                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(BillType.RETAILSALE_VCHTYPE);
                }
            }
            // Only IsShow equal to 1 picks the first style and sets isshow to false. Any other
            // value, and a null parameters object, gets the second style with isshow true.
            if (pageParams != null && pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["GridReadOnly"] = false;
            Context["NewPosBill"] = 0;
            Context["IsMngSerial"] = TelriDor.Web.Config.UserConfigSetting.mngSerial;
            Context["IfDoubleUnit"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            Context["Costing"] = false;
            Context["IfMultiCode"] = false;
            Context["RetailBillVchType"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_BILL;
            Context["RedWordColor"] = false;
            Context["RedWord"] = ""; //冲红的时候隐藏添加行
            Context["PriceStyle"] = PublicAppService.GetPriceStyle((int)BillType.RETAILSALE_VCHTYPE);
            Context["PriceInfo"] = PublicAppService.GetPriceInfo((int)BillType.RETAILSALE_VCHTYPE);
            Context["IsVirtualStockQtyVisible"] = TelriDor.Web.Config.UserConfigSetting.PtypeVirtualStock;
            Context["IsAccountQtyVisible"] = TelriDor.Web.Config.UserConfigSetting.PtypeAccountqty;
            Context["IsPass"] = false;
            // Gridtype 2 or 4 turns on the discount columns and 1 or 4 turns on the tax columns,
            // so 4 turns on both. For example, Gridtype 1 gives HasTax true and HasDiscount false,
            // and Gridtype 3 turns on neither.
            Context["HasDiscount"] = (TelriDor.Web.Config.UserConfigSetting.Gridtype == 2 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            // The VIP card column uses the same Gridtype test as discounts and also needs VIP
            // management to be enabled.
            Context["HasVipCard"] = (TelriDor.Web.Config.UserConfigSetting.UseVipManage) && (TelriDor.Web.Config.UserConfigSetting.Gridtype == 2 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            Context["HasTax"] = (TelriDor.Web.Config.UserConfigSetting.Gridtype == 1 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            // The foreign-currency tax and discount flags combine IsForeignCurrency with the same
            // Gridtype tests used for HasTax and HasDiscount.
            Context["HasCTax"] = (TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency) && (TelriDor.Web.Config.UserConfigSetting.Gridtype == 1 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            Context["HasCDiscount"] = (TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency) && (TelriDor.Web.Config.UserConfigSetting.Gridtype == 2 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            PriceNameSetUtils priceNameSetUtils = Resolve<PriceNameSetUtils>();
            // Asks for bill sale price types with argument 2 and an empty PriceNameEnum array.
            Context["PrePrices"] = priceNameSetUtils.GetSalePriceTypeListBill(2, new PriceNameEnum[] { });
            Context["IsVipVisible"] = true;
            Context["IfChangeEmployee"] = false;//零售禁用员工下拉
            // Calls this controller's own GetAccountCurrency web method, so the currency list is
            // sent with the page and can also be fetched again later.
            Context["Currencies"] = GetAccountCurrency();//M账户框
            // The multi-stock setting is keyed by the numeric bill type written as a string. Only
            // a stored value of 1 enables it, so 0 or any other number disables it.
            Context["IfUseMulKtype"] = TelriDor.Web.Config.MulStockSetting.Setting.GetValue<int>(((int)TelriDor.Web.Models.BillType.RETAILSALE_VCHTYPE).ToString()) == 1;
            Context["IfUseCargoSpace"] = TelriDor.Web.Config.UserConfigSetting.mngcargospace;
            // IfMultiCode was set to false a few lines above; this line overwrites it with the
            // user setting, so the setting decides.
            Context["IfMultiCode"] = TelriDor.Web.Config.UserConfigSetting.IfMultiCode; //商品是否管理多编码
            Context["MultiSelect"] = !TelriDor.Web.Config.UserConfigSetting.sameptypebtypesupportmulbarcode; //商品是否存在多编码下支持显示多条
            Context["IfUserFreeCustom"] = TelriDor.Web.Config.UserConfigSetting.IsFreeItem; //是否启用自定义项
            // Produce date, valid date and batch number each need their own user setting and also
            // AllowDateGoodsnumberCosting, which is called once for each of the three flags.
            Context["IfUseProduceDate"] = TelriDor.Web.Config.UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting(); //是否启用批号
            Context["IfUseValidDate"] = TelriDor.Web.Config.UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting(); //是否启用有效期
            Context["IfUseGoodsNumber"] = TelriDor.Web.Config.UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting(); //是否启用批号批次
            Context["IsUnitAccoutQtyVisible"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit; //默认计量可用库存量是否显示
            // True only when double units are on and the entry code extension is off.
            Context["showcode"] = TelriDor.Web.Config.UserConfigSetting.DoubleUnit && !TelriDor.Web.Config.UserConfigSetting.IfUseEntryCodeEXT; //启用多编码 且 未选择 启用录码单，则启用数量和金额类的 文本框右键  显示原单位数量
            Context["IfUsePAssistantUnit"] = (TelriDor.Web.Config.UserConfigSetting.DoubleUnit && TelriDor.Web.Config.UserConfigSetting.IfUsePAssistantUnit); //启用多编码 且 启用辅助计量单位，显示 辅助计量单位数量
            Context["etypeReadonly"] = false;
            Context["etypeVisible"] = true;
            Context["posbill"] = false; //默认Pos销售单
            Context["ShowShareFee"] = false;//零售不显示
            Context["PtypeStates"] = TelriDor.Web.CoreModules.Application.Common.Dtos.PtypeStatesDto.GetPtypeStates();
            Context["ShowGridComment"] = true;//明细备注  单据判断是否隐藏
            Context["PosIsVisible"] = false;//零售隐藏pos机下拉
            // Uses the same Gridtype 2 or 4 test as HasDiscount, so the discount total is
            // read-only exactly when discount columns are shown.
            Context["discounttotalReadOnly"] = (TelriDor.Web.Config.UserConfigSetting.Gridtype == 2 || TelriDor.Web.Config.UserConfigSetting.Gridtype == 4);
            Context["ShowAuditBillProcess"] = false; //显示审批流程
            Context["ShowPrintOrder"] = true;//打印指令是否显示
            Context["SerialPrintVisible"] = false; //默认不显示序列号状态
            Context["SerialDropDown"] = SerialPrintDto.GetSerialPrint(); //序列号状态下拉列表
            Context["sail"] = false;
            Context["QueryAtypeVisible"] = true;   //默认费用下拉类别可见
            Context["QueryAtypeSaleCostVisible"] = false; //默认费用下拉所属 销售费用可见
            Context["PerformanceVisible"] = false; //是否可见绩效提成
            //关闭是否可见 
            Context["CloseVisible"] = false;
            //是否显示基本计量单位和基本计量数量
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            // Express print needs both the retail print permission and electronic bill printing
            // enabled in user configuration.
            Context["ExpressPrint"] = TelriDor.Web.Config.LimitSetting.LIMIT_RETAIL_PRINT && TelriDor.Web.Config.UserConfigSetting.UseBillelectronicsPrint;
            Context["LIMIT_BILL_UPLOADFILES"] = TelriDor.Web.Config.LimitSetting.LIMIT_BILL_UPLOADFILES;//附件权限
            //零售查看售价权限 显示**
            Context["BillSettings_SalePrice"] = TelriDor.Web.Config.LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
        }

        /// <summary>
        /// 审核。
        /// </summary>
        /// <param name="retailBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(RetailBillInput retailBill)
        {
            // Forwards to the retail service. Unlike Save and Pass, it does not catch
            // ValidationException, so validation failures reach the caller as exceptions.
            return RetailBillAppService.Auditing(retailBill);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="retailBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(RetailBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]//操作日志
        public BillResultOutput Save(RetailBillInput retailBill)
        {
            try
            {
                // The physical memory of the bill is stored only after the retail service returns.
                // If Save throws a ValidationException, that step is skipped.
                BillResultOutput billResultOutput = RetailBillAppService.Save(retailBill);
                PublicAppService.SetBillPhysicalMemory(retailBill);
                return billResultOutput;
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failing object into one result. For example, two
                // objects with one and two errors give a result holding three errors.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 审核提交
        /// </summary>
        /// <param name="saleBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(RetailBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Auditing)]//操作日志
        public BillResultOutput Pass(RetailBillInput saleBill)
        {
            try
            {
                // Follows the same pattern as Save but calls Pass. Its operation log attribute
                // records BillOperationType.Auditing.
                BillResultOutput billResultOutput = RetailBillAppService.Pass(saleBill);
                PublicAppService.SetBillPhysicalMemory(saleBill);
                return billResultOutput;
            }
            catch (ValidationException ex)
            {
                // Validation errors from Pass are flattened the same way as in Save, and the
                // memory step is skipped.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }
        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="retailBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]//操作日志
        public ResultOutput RevokeAuditBill(RetailBillInput retailBill)
        {
            // Builds the revoke request from the bill's id and type plus the session employee id.
            // The auditing provider is resolved on each call, and its result is returned as is,
            // with no exception handling here.
            RevokeAuditParams obj = new RevokeAuditParams()
            {
                BillnumberID = retailBill.BillNumberId,
                BillType = retailBill.BillType,
                EID = SessionManager.EID
            };
            return this.Resolve<IBillAuditingProvider>().RevokeAuditBill(obj);
        }

        /// <summary>
        /// 判断是否出现审核记录
        /// </summary>
        /// <param name="retailBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(RetailBillInput retailBill)
        {
            // Same request as RevokeAuditBill but without EID; the provider only reports whether
            // audit records exist for this bill id and type.
            RevokeAuditParams obj = new RevokeAuditParams()
            {
                BillnumberID = retailBill.BillNumberId,
                BillType = retailBill.BillType,
            };
            return this.Resolve<IBillAuditingProvider>().IsContainAudit(obj);
        }

        /// <summary>
        /// 取消打印
        /// </summary>
        /// <param name="billguid"></param>
        /// <returns></returns>
        [WebMethod]
        public int DeletePrintBill(string billguid)
        {
            // The integer from the public service is passed back unchanged.
            return PublicAppService.deletePrintBill(billguid);
        }
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(RetailBillPagePowerItem.SeePage)]
        public RetailBill_LoadBillDto LoadBill(long billnumberId)
        {
            // Also called by Initialize to fill Context["Bill"] when a positive bill id is given.
            return RetailBillAppService.LoadBill(billnumberId);
        }
        /// <summary>
        ///  促销筛选
        /// </summary>
        /// <param name="retailBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHandleResult DoPromoCheckFilter(RetailBillInput retailBill)
        {
            // Forwards the whole bill to the retail service's promotion filter and returns its
            // handling result unchanged.
            return RetailBillAppService.DoPromoCheckFilter(retailBill);
        }

        [WebMethod]
        public BillResultOutput SaveBeforePromoteData(RetailBillInput retailBill)
        {
            try
            {
                // Catches validation errors like Save does, but does not store the bill's physical
                // memory afterwards.
                return RetailBillAppService.SaveBeforePromoteData(retailBill);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public decimal GetBrandSaleDiscount(int PID, int DealBID)
        {
            return PublicAppService.GetBrandSaleDiscount(PID, DealBID);
        }

        [WebMethod]
        public int GetPriceTrackEnable(int BID)
        {
            return PublicAppService.GetPriceTrackEnable(BID);
        }

        [WebMethod]
        public IHashObject GetPromotionPriceInfo(string BillDate, int SID, int BID, int DealBID, int VIPID, int PID, int KID, int UID, int EID)
        {
            return PublicAppService.GetPromotionPriceInfo(BillDate, SID, BID, DealBID, VIPID, PID, KID, UID, EID);
        }

        [WebMethod]
        public RetailBill_LoadBillDto LoadBeforePromoBill(long beforePromoBillnumberID)
        {
            // Uses the same retail LoadBill call as LoadBill, but carries no SeePage method
            // authority attribute.
            return RetailBillAppService.LoadBill(beforePromoBillnumberID);
        }

        [WebMethod]
        public IHashObject GetCustomerCode(int bid, int pid)
        {
            return PublicAppService.GetCustomerCode(bid, pid);
        }

        [WebMethod]
        public bool DoDeletePromoBillHis(long beforePromoBillnumberID)
        {
            // Only ValidationException is caught: it is logged at error level and false is
            // returned. Any other exception propagates, and a normal return gives true.
            try
            {
                RetailBillAppService.DoDeletePromoBillHis(beforePromoBillnumberID);
            }
            catch (ValidationException ex)
            {
                this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存后刷新界面 
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the refreshed header from this bill type and the header the page sends back
            // after saving.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 获取账户币别。
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();

        }
        /// <summary>
        /// 是否需要弹出基础设置里的打印提示
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // draft 1 selects tag 0; every other value, such as 0 or 2, selects tag 1.
            int tag = 0;
            if (draft == 1)
            {
                tag = 0;//判断保存打印
            }
            else
            {
                tag = 1;//判断审核打印
            }
            return PublicAppService.IsPrintTipRequired(billtype, tag);
        }

        #region 单据公共接口
        /// <summary>
        /// 获取商品价格规则（明细表头）
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetRowPriceFormPriceRule(IHashObject param)
        {
            return PublicAppService.GetRowPriceFormPriceRule(param);
        }
        /// <summary>
        /// 新增选择VIP获取的相关信息
        /// </summary>
        /// <param name="vipid"></param>
        /// <returns></returns>
        [WebMethod]
        public VipCardInfoDto GetBillVIPInfo(int vipid)
        {
            return PublicAppService.GetBillVIPInfo(vipid);
        }
        /// <summary>
        /// 获取多账户明细
        /// </summary>
        /// <param name="billNumberID">单据ID</param>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// 根据商品查询条件获取数据（选择后）
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            return PublicAppService.GetPTypeDetailsAfterChoose(inSearchPType);
        }
        /// <summary>
        /// 获取表示商品有无促销数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool GetExistPromotionData()
        {
            return PublicAppService.GetExistPromotionData();
        }
        /// <summary>
        /// 单据录入：根据输入的字母模糊查询商品信息
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutPtypeStockCargoAccountDto> GetPtypeMainDataEntry(List<InSearchPTypeListInput> dto, BillHeaderDto param)
        {
            return PublicAppService.GetPtypeMainDataEntry(dto, param);
        }


        /// <summary>
        /// 获取账户的相关信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }
        /// <summary>
        /// 通过客户相关信息获取下级客户编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 通过客户和部门获取员工名称
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }
        /// <summary>
        /// 获取往来单位的相关信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获取应收或应付时间
        /// </summary>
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
        ///根据商品获取仓位
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="kid"></param>
        /// <param name="itemid"></param>
        /// <returns></returns>
        [WebMethod]
        public CargoStockDto GetGoodsOnlyCargo(int pid, int kid, int itemid, BillType billtype = 0)
        {
            return PublicAppService.GetGoodsOnlyCargo(pid, kid, itemid, billtype);
        }
        /// <summary>
        /// 批量商品库存量与仓位虚拟库存量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            // Passes false as the second argument to the public service. The other two batch stock
            // methods forward only the list.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(ptypeList, false);
        }
        /// <summary>
        /// 批量商品库存量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsStocksQTY(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsStocksQTY(ptypeList);
        }
        /// <summary>
        /// 批量商品仓位虚拟库存量
        /// </summary>
        /// <param name="ptypeList"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            return PublicAppService.MultGoodsVirtualStockQty(ptypeList);
        }
        /// <summary>
        /// 通过员工ID获取员工的相关信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }
        /// <summary>
        /// 根据商品ID、仓位ID：获取批次下拉框数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            return PublicAppService.GetGoodsNumberDataSource(param);
        }

        /// <summary>
        /// 变更账户ID是否可用
        /// </summary>
        /// <param name="aids"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
        }

        /// <summary>
        /// 获取商品价格（基于VIP-价格方案）
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypePriceDto GetPtypePrice(PtypePriceQueryParamsDto queryParam)
        {
            return PublicAppService.GetPtypePrice(queryParam);
        }

        /// <summary>
        /// 获取商品计量单位
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public PtypeUnitsDto GetPtypeUnitInfo(int pid)
        {
            // Adds this controller's bill type to the public service call, so the unit lookup is
            // made for retail sale bills.
            return PublicAppService.GetPtypeUnitInfo(pid, BillTypes);
        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="serialParam"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialDto> GetSerialInfos(SerialQueryParamDto serialParam)
        {
            return PublicAppService.GetSerialInfos(serialParam);
        }
        /// <summary>
        /// 获取指定计量单位的启用同时该商品计量单位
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
        /// 输入助记符查询merg后三位的编号
        /// </summary>
        /// <param name="inputCode"></param>
        /// <returns></returns>
        [WebMethod]
        public List<PtypeCodeDto> GetPTypeCode(string inputCode)
        {
            return PublicAppService.GetPTypeCode(inputCode);
        }

        /// <summary>
        /// 折扣为0的时候特殊处理
        /// </summary>
        /// <param name="discount"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // Sends this controller's bill type with the discount, so the zero-discount handling
            // is decided for retail sale bills.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// 根据条件获取数据
        /// </summary>
        /// <param name="serialin"></param>
        /// <returns></returns>
        [WebMethod]
        public List<SerialPtypeDto> GetSerialPtypeData(SerialPtypeSearchDto serialin)
        {
            return PublicAppService.GetSerialPtypeData(serialin);
        }
        /// <summary>
        /// 获取车船号和物流公司
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        #endregion
        #region Grid配置
        /// <summary>
        /// 获取Grid的配置。
        /// </summary>
        /// <param name="configParams"></param>
        /// <returns></returns>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {

            // Column rights come back as rows of column id and visibility code. Only ids in the
            // sal list are configured: code 1 adds the column as visible in both states, code 2 as
            // hidden then visible, and other codes or empty values add nothing. For example,
            // ("qty","2") adds qty hidden, and ("barcode","1") is ignored.
            FxGridColumnsConfigCollection configs = new FxGridColumnsConfigCollection();
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            bool IsVPtypeStockNumDoubleUnit = TelriDor.Web.Config.UserConfigSetting.PtypeVirtualStock;
            var sal = "munit,mqty,nmprice,unit,qty,nprice,conversionrelationship,floatunitrate,floatunit,floatqty,ntotal,discount,nmdiscountprice,ndiscounttotal,total,discounttotal,remarks,accountqty,efullname,virtualstockqty,tax,nmtaxprice,ntaxmoney,ntaxtotal,taxmoney,taxtotal".Split(',').ToList();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string columnid = dt.Rows[i][0].ToString();
                    string columnvisible = dt.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(columnvisible))
                    {
                        // Convert.ToInt32 throws a FormatException on non-numeric text, so a bad
                        // code fails the whole grid configuration.
                        var type = Convert.ToInt32(columnvisible);
                        // A List<string> Contains matches whole ids only, so "qty" matches but
                        // "qty2" does not.
                        if (sal.Contains(columnid))
                        {
                            if (type == 1)
                            {
                                configs.Add(columnid, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (type == 2)
                            {
                                configs.Add(columnid, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no rights table, only the virtual stock column is touched: it is hidden
                // when the virtual stock setting is off, and every other column keeps its default.
                if (!IsVPtypeStockNumDoubleUnit)
                    configs.AddVisible("virtualstockqty", false);
            }
            return configs;
        }
        #endregion



        /// <summary>
        /// 根据单据类型获取新单界面默认数据
        /// </summary>
        /// <param name="param">是否初始化</param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag is set on the shared public service before NewBill, so the new bill
            // uses it. It stays set on that instance for later calls, and it defaults to false
            // when missing.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 切换上下单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Defaults: billNumberID -1 and falg 1 (previous bill) when the keys are missing.
            // IsIni is passed per call and is not stored on the service.
            var billNumberID = param.GetValue<long>("billNumberID", -1L);
            var falg = param.GetValue<int>("falg", 1);//1为上一单，0为下一单
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }
        /// <summary>
        /// 加载前N次单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OtherBillDetailsDto> LoadOtherBillDetails(LoadOtherBillDto dto)
        {
            // Forwards the request for earlier bill details to the public service.
            return PublicAppService.LoadOtherBillDetails(dto);
        }
    }
}
