/*
 * Serves the purchase quality-inspection bill page. Initialize builds the bill the page opens
 * with, plus a set of Context display flags, and the Ajax web methods that follow answer the
 * page's later requests. Nearly every method passes straight through to either the bill-specific
 * IBuyQCBillAppService or the shared IPublicAppService, both resolved once in the constructor. The
 * class attribute gates page access through BuyQCBillLimitValidator. The MethodAuthority
 * attributes gate saving, auditing and reverse-auditing by naming the action that the validator
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using Db=TelriDor.DbConnection;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCBill
{
    /// <summary>
    /// 采购质检报告
    /// </summary>
    [AuthorityProvider(typeof(BuyQCBillLimitValidator), BuyQCBillPagePowerItem.SeePage)]
    public class BuyQCBill : BillBaseController<BuyQCPageParams>, IBillPages
    {
        /// <summary>
        /// This single bill type is passed to the service binding, to new-bill creation, to bill
        /// loading and to previous/next lookups, which keeps them all on the same bill type.
        /// </summary>
        public BillType BillTypes => BillType.BUY_QCBILL_VCHTYPE;
        public IBuyQCBillAppService BuyQCBillAppService { get;}
        public IPublicAppService PublicAppService { get;}

        public BuyQCBill()
        {
            BuyQCBillAppService = Resolve<IBuyQCBillAppService>();
            // The service is bound to this bill type before any other use, so every web method
            // below calls an already-bound service.
            BuyQCBillAppService.Bind(BillTypes, null);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Chooses the bill to open from pageParams, in a fixed order. No params gives a new blank
        /// bill. A bill number above zero with ModifyAuditBill equal to 0 loads that bill.
        /// Otherwise the generate-from-shipment flag builds a bill from the source shipment lines.
        /// Anything else gives a blank bill. For example, number 12 with ModifyAuditBill 0 loads
        /// bill 12 even when IsPQSendGenBill is also set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Stays false unless the bill is generated from a shipment. In that case the user's
            // formula-recalc setting decides whether amounts are recomputed on first show.
            Context["FirstRefreshFormula"] = false;//首次公式计算表体单价金额
            if (pageParams == null
            )
            {
                // This check comes first because every later branch reads members of pageParams.
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
            }
            else if (pageParams.BillNumberId > 0 && pageParams.ModifyAuditBill == 0)
            {
                //修改或者重审
                var billnumberId = pageParams.BillNumberId;
                // LoadBill turns any failure into a generic exception, so an unknown bill number
                // stops initialization instead of opening an empty page.
                var outPut = LoadBill(billnumberId);
                Context["Bill"] = outPut;
            }
            else if (pageParams.IsPQSendGenBill)
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // Sends the source shipment's bill number and its selected line IDs, tagged with
                // the shipment bill type as the source type.
                Context["Bill"] = BuyQCBillAppService.PQSendGenQCBill(new PQSendBillInput()
                {
                    BillNumberId = pageParams.FromBillnumberId,
                    Ids = pageParams.FromIds,
                    FromBillType = BillType.BUY_PQSENDBILL_VCHTYPE.ToInt()
                });
            }
            else
            {
                // This is the same bill type as BillTypes.
                Context["Bill"] = PublicAppService.NewBill(BillType.BUY_QCBILL_VCHTYPE);
            }
            // IsShow equal to 1 switches the page to the alternate style with isshow false. Null
            // params or any other value give the default style.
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
            // The minimum and maximum dates leave the date range unbounded.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            // True only when the bill-edit-employee setting is on and the user is not an admin.
            // Admins always get false.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["ShowBillIsCustom"] = true;//订制表格是否不一致（true不一致 显示订制表格按钮，false一致 不显示订制表格按钮）
            // Each of these three options is on only when both the user setting and
            // AllowDateGoodsnumberCosting agree. The service check is called once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Only grid types 2 and 4 set HasDiscount.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["ShowPrintOrder"] = true; //专窗版(打印顺序按钮，专窗版不显示。)
            Context["SerialPrintVisible"] = true;// 控制串打按钮
            Context["CloseVisible"] = true;//是否显示关单按钮
            Context["BasicUnitVisible"] = false; //是否显示基本单位
            Context["BasicUnitNumVisible"] = false; //基本单位数量
            // A query-string value of exactly "1" selects the 345/245 heights with no line. A
            // missing or different value keeps the 310/290 defaults with the line shown.
            var ini = Request.QueryString["ini"];
            if (!string.IsNullOrEmpty(ini) && ini.Equals("1"))
            {
                Context["mminPagehight"] = 345;
                Context["mPagehight"] = 245;
                Context["isShowLine"] = false;
            }
            else
            {
                Context["mminPagehight"] = 310;//整张单据的最小高度
                Context["mPagehight"] = 290;//表体的最小高度
                Context["isShowLine"] = true;
            }
            /*采购质检权限控制*/
            Context["LIMIT_BUY_QC_VIEW"] = LimitSetting.LIMIT_BUY_QC_VIEW; //显示单据上游单据按钮
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;//附件上传 
            // The load bar shows when the user may view buy orders or sale orders. Outside the S1
            // version, it also shows for permission to view buy requests or ask prices.
            Context["v_loadbar"] = LimitSetting.LIMIT_BUY_ORDER_VIEW || LimitSetting.LIMIT_SALE_ORDER_VIEW || (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_BUY_REQUEST_VIEW) || (!VersionInfo.IsS1Version() && LimitSetting.LIMIT_ASK_PRICE_VIEW);
        }

        /// <summary>
        /// 保存或审核后刷新界面
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {

            // Builds a new bill for this bill type, seeded from the header the page sends back
            // after a save or an audit.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 取得往来单位应收应付信息
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 取流水号
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 取得职员数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取往来单位
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }

        /// <summary>
        /// 查询订制表头数据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 往来单位，职员、物料特性新增弹框时查询下拉的数据
        /// 职员（type）：Xingbie 性别 ZhiWei 职务 ZhiCheng 职称 ZhiYeZGLeiBie 资格类别 GongZhongType 工种类型 GongZhongLevel 工种级别（typeid）
        /// 特性：Texing/typeid--特性类别
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary> 询问是否提示打印 </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">是否草稿（1草稿，0非草稿）</param>
        [Galbenia.Web.Ajax.WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag to the status the service expects. Draft 1 becomes status
            // 0, and any other value becomes status 1.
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
        /// 单据附属信息
        /// </summary>   
        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 保存单据(草稿)
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(BuyQCBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyQCBillInput input)
        {
            // A validation failure does not propagate. The errors from all failing objects are
            // flattened into one list and returned as a result. Other exceptions still propagate.
            try
            {
                // Reviser is stamped only on an existing bill. A new bill, numbered 0 or below,
                // keeps whatever reviser the page sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var result = BuyQCBillAppService.Save(input);
                return result;
            }
            catch (ValidationException ex)
            {
                var result = ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
                return result;
            }
        }

        /// <summary>
        /// 保存并审核
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(BuyQCBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Audit(BuyQCBillInput input)
        {
            // Audit is a Save with the audit fields set first, so one service call both saves and
            // audits. It is guarded by the SaveDraft action, so the same new-versus-modify rule
            // applies.
            try
            {
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                // The server's clock, not the page's, supplies the check time.
                input.CheckTime = DateTime.Now;
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var result = BuyQCBillAppService.Save(input);
                return result;
            }
            catch (ValidationException ex)
            {
                var result = ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
                return result;
            }
        }

        /// <summary>
        /// 获取新单据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag, false when absent, is stored on the service instance before NewBill
            // runs.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        ///<summary>
        ///反审核单据
        ///</summary>
        [Galbenia.Web.Ajax.WebMethod]
        [MethodAuthority(BuyQCBillPagePowerItem.Modify)]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // Guarded by the Modify action. The bill type comes from the caller, not from
            // BillTypes.
            var result = BuyQCBillAppService.ReverseAudit(billnumberid, billType);
            return result;
        }

        /// <summary>
        /// 根据billnumberid加载单据
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public BuyQCBillOutput LoadBill(long billnumberId)
        {
            // Any failure is logged with the original exception and replaced by a generic
            // not-found message. Callers, Initialize included, never receive the underlying error.
            try
            {
                var result = BuyQCBillAppService.LoadBill(billnumberId, BillTypes);
                return result;
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("单据不存在或者被删除！");
            }
        }

        /// <summary>
        ///  订单带单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BuyQCBillOutput LoadPQSendBill(PQSendBillInput dto)
        {
            var result = BuyQCBillAppService.LoadPQSendBill(dto);
            return result;
        }

        /// <summary> 返回：上一张或下一张单据信息 </summary>
        /// <param name="param.IsIni">初始生成单据</param>
        /// <param name="param.billNumberID"></param>
        /// <param name="param.falg">1:下一张2：上一张</param>
        [Galbenia.Web.Ajax.WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // When absent, billNumberID defaults to -1, falg defaults to 1 (next bill) and IsIni
            // defaults to false.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary> 查联有关单据URL </summary>
        /// <param name="billtype">单据ID</param>
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Answered by SelectorUtilsService rather than by either app service.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        ///  检查单据是否已经存在采购退货通知单
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public ResultOutput CheckGenBuyBill(string checkIds)
        {
            // The string of IDs is passed to the service unchanged, and its result is returned as
            // is.
            var result = BuyQCBillAppService.CheckGenBuyBill(checkIds);
            return result;
        }

        /// <summary>
        ///  检查单据是否已经产生对应的转质检通知单
        /// </summary>
        [Galbenia.Web.Ajax.WebMethod]
        public int CheckGenRejectBill(int billNumberID)
        {
            var result = BuyQCBillAppService.CheckGenRejectBill(billNumberID);
            return result;
        }

        /// <summary>
        /// 生成质检单据
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public BuyQCBillOutput PQSendGenQCBill(PQSendBillInput dto)
        {
            // This is the same generation call that Initialize makes when IsPQSendGenBill is set,
            // exposed so the page can request it later.
            var result = BuyQCBillAppService.PQSendGenQCBill(dto);
            return result;
        }
    }
}
