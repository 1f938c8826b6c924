/*
 * Runs the web page and browser-callable methods for bills of type BUY_PQSENDBILL_VCHTYPE. The
 * constructor resolves two application services and binds the bill service to that type.
 * Initialize fills the page Context with the starting bill and display flags. Most web methods
 * hand their arguments straight to those services. Save and Audit share one service Save call:
 * Audit first stamps its audit fields, and both return validation failures as a result object
 * instead of throwing.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyPQSendBill
{
    /// <summary>
    /// Ties access to this page to the SeePage power item through BuyPQSendBillLimitValidator.
    /// </summary>
    [AuthorityProvider(typeof(BuyPQSendBillLimitValidator), BuyPQSendBillPagePowerItem.SeePage)]
    public class BuyPQSendBill : BillBaseController<BuyPQSendPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type that this class passes to the services for new bills, loading, codes and
        /// navigation.
        /// </summary>
        public BillType BillTypes { get { return BillType.BUY_PQSENDBILL_VCHTYPE; } }
        public IBuyPQSendBillAppService BuyPQSendBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        private BillType billType { get; }
        public BuyPQSendBill()
        {
            // The service is resolved and bound to this page's bill type inside the constructor,
            // so the binding is in place before Initialize or any web method uses it.
            BuyPQSendBillAppService = Resolve<IBuyPQSendBillAppService>();
            BuyPQSendBillAppService.Bind(BillTypes, null);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            string ini;

            // Defaults to false; only the order-generated branch below replaces it with the user's
            // FormulaRecalc setting.
            Context["FirstRefreshFormula"] = false;
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else
            {
                // Example: BillNumberId 120 with ModifyAuditBill 0 loads bill 120. The same id
                // with ModifyAuditBill 1 falls through to the order check, and if IsOrderGenBill
                // is false it gets a blank new bill.
                if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
                {
                    long billNumberId = pageParams.BillNumberId;
                    // LoadBill logs any failure and throws its own message, so a missing bill
                    // makes Initialize throw instead of showing an empty page.
                    BuyPQSendBillOutput bill = LoadBill(billNumberId);
                    Context["Bill"] = bill;
                }
                else if (pageParams.IsOrderGenBill)
                {
                    Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                    // Builds the generation request from the Gen* page parameters. The target type
                    // is this page's bill type and the source type is the buy order type.
                    Context["Bill"] = BuyPQSendBillAppService.OrderGenPQSendBill(new OrderBillInputDto()
                    {
                        DealBId = pageParams.GenDealBID,
                        BillNumberId = pageParams.GenFromBillnumberId,
                        EId = pageParams.GenEID,
                        DId = pageParams.GenDID,
                        OrderIds = pageParams.GenFromIds,
                        BillType = BillType.BUY_PQSENDBILL_VCHTYPE.ToInt(),
                        OrderBillType = BillType.BUYORDER_VCHTYPE.ToInt()
                    });
                }
                else
                {
                    // 新建一个单据默认数据
                    Context["Bill"] = PublicAppService.NewBill(BillType.BUY_PQSENDBILL_VCHTYPE);
                }
            }

            // Only IsShow equal to 1 selects the hidden layout. Null page parameters or any other
            // value select the visible one.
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

            Context["GridReadOnly"] = true;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            // Allows changing the employee only when the BillEditEmployee setting is on and the
            // user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["ShowBillIsCustom"] = true;
            //是否显示并使用商品批号、商品生产日期、商品有效到期日
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = true;
            Context["CloseVisible"] = true;
            //是否显示
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            // Only the exact query value "1" selects the first set of heights and hides the line.
            // A missing, empty or other value selects the second set.
            ini = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                Context["mminPagehight"] = 345;
                Context["mPagehight"] = 245;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mminPagehight"] = 310;
                Context["mPagehight"] = 290;
                Context["isShowLine"] = true;
            }

            Context["LIMIT_BUY_ORDER_VIEW"] = LimitSetting.LIMIT_BUY_ORDER_VIEW;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // True when the buy or sale order view limit is set. Outside the S1 version, the buy
            // request or ask price view limit also turns it on, so in S1 those two alone leave it
            // false.
            Context["v_loadbar"] = ((Config.LimitSetting.LIMIT_BUY_ORDER_VIEW || Config.LimitSetting.LIMIT_SALE_ORDER_VIEW) || (!VersionInfo.IsS1Version() && Config.LimitSetting.LIMIT_BUY_REQUEST_VIEW) || (!VersionInfo.IsS1Version() && Config.LimitSetting.LIMIT_ASK_PRICE_VIEW));
        }

        #region 工具栏按钮

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Returns a fresh bill header for this type, built from the values the page sends back
            // after a save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 在表头头改变往来时调用此方法获得需要计算的余额信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Forwards the partner, the other ids and the caller's bill type unchanged, so the
            // balance follows the billType argument rather than BillTypes.
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }


        /// <summary>
        /// 在往来改变时触发往来员工的改变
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
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 获得在完全自定义中显示表头部项
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取下拉框的基础数据,项目、职员
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public Object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }


        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // draft 1 maps to ifaudit 0. Any other draft value, 0 included, maps to ifaudit 1.
            int ifaudit = 0;
            if (draft == 1)
            {
                ifaudit = 0;
            }
            else
            {
                ifaudit = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, ifaudit);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 保存

        [WebMethod]
        [MethodAuthority(BuyPQSendBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyPQSendBillInput input)
        {
            try
            {
                // Only an existing bill, one with a positive id, gets the session user as reviser.
                // A new bill keeps whatever Reviser the input carried.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                return BuyPQSendBillAppService.Save(input);
            }
            catch (ValidationException ex)
            {
                // Flattens the errors of every failing validation object into one list and wraps
                // it as a result, so the browser gets errors as a normal return value.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        #endregion

        #region 单据编辑
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // Sets the ini flag on the shared service before building the bill. The flag stays on
            // that service instance for later calls.
            PublicAppService._IsIni = (param.GetValue<bool>("IsIni", false));
            return PublicAppService.NewBill(BillTypes);
        }
        #endregion
        #region 审核操作
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(BuyPQSendBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Audit(BuyPQSendBillInput input)
        {
            try
            {
                // Audit stamps the audit flag, auditor and check time and then uses the same Save
                // as drafts, so content and audit state are stored in one call. It checks the
                // SaveDraft power item, the same one Save uses.
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.CheckTime = DateTime.Now;
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                return BuyPQSendBillAppService.Save(input);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(BuyPQSendBillPagePowerItem.Modify)]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // Uses the bill type sent by the caller, not BillTypes, and needs the Modify power
            // item.
            return BuyPQSendBillAppService.ReverseAudit(billnumberid, billType);
        }

        #endregion

        #region 单据操作
        /// <summary>
        ///  读取单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public BuyPQSendBillOutput LoadBill(long billnumberId)
        {
            try
            {
                // Loads by id using this page's bill type.
                return BuyPQSendBillAppService.LoadBill(billnumberId, BillTypes);
            }
            catch (Exception ex)
            {
                // Any exception is written to the log and replaced by a new exception that carries
                // only a fixed message. The original details are kept only in the log.
                base.Log.Log(global::TelriDor.LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("单据不存在或者被删除！");
            }
        }
        /// <summary>
        /// 装载单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BuyPQSendBillOutput LoadOrderBill(OrderBillInputDto dto)
        {
            return BuyPQSendBillAppService.LoadOrderBill(dto);
        }

        [WebMethod]
        public bool IsContainAudit(BuyPQSendBillInput buyBill)
        {
            // Copies only the id and bill type from the submitted bill, since those are all the
            // audit check receives.
            RevokeAuditParams param = new RevokeAuditParams();
            param.BillnumberID = buyBill.BillNumberID;
            param.BillType = buyBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(param);
        }

        #endregion

        #region 跳转单据
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // When the keys are missing, the id defaults to -1, falg to 1 and IsIni to false. The
            // service receives them together with this page's bill type.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue<int>("falg", 1);
            bool ini = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, ini);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
        #region 报检单特有方法
        /// <summary>
        /// 检查是否有关联的报检单
        /// </summary>
        /// <param name="checkIds"></param>
        /// <returns></returns>
        [WebMethod]
        public List<long> CheckGenQCBill(string checkIds)
        {
            // The ids go to the service as one string; parsing them is left to the service.
            return BuyPQSendBillAppService.CheckGenQCBill(checkIds);
        }

        /// <summary>
        /// 保质期天数
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public int GetPtypeUsefullifeday(int pid)
        {
            // Returns the shelf-life day count for one product id, taken directly from the public
            // service.
            return PublicAppService.GetPtypeUsefullifeday(pid);
        }
        #endregion

        #region 价盘设置
        /// <summary>
        /// 以订单参照生成收货单
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BuyPQSendBillOutput OrderGenPQSendBill(OrderBillInputDto dto)
        {
            // Same service method that Initialize uses for its order-generated branch, exposed so
            // the browser can generate a bill from orders with its own request.
            return BuyPQSendBillAppService.OrderGenPQSendBill(dto);
        }
        #endregion


    }
}
