/*
 * Drives the page for a self-made QC bill. The constructor resolves a QC bill service, binds it to
 * this page's bill type, and resolves a shared bill service and a bill manager. Initialize puts
 * the bill to show into the page Context, along with display flags taken from user settings and
 * the query string. The bill is loaded by id, generated from a PQ send bill, or started as a new
 * one. Save and Audit pass the input through a mapper to the bill manager and turn validation
 * failures into an error result. Most other web methods forward to one of the two services,
 * filling in this page's bill type.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCBill
{
    /// <summary>
    /// Access to the page is checked by the named validator against the SeePage power item.
    /// </summary>
    [AuthorityProvider(typeof(SelfMadeQCBillLimitValidator), SelfMadeQCBillPagePowerItem.SeePage)]
    public class SelfMadeQCBill : BillBaseController<SelfMadeQCBillPageParams>, IBillPages
    {
        /// <summary>
        /// Used only by Save and Audit.
        /// </summary>
        protected ISelfMadeBillManager billManager;
        public SelfMadeQCBill() : base()
        {
            qcBillAppService = Resolve<ISelfMadeQCBillAppService>();
            // BillTypes is a fixed value, so it is available here in the constructor and the
            // service is bound before any web method runs.
            qcBillAppService.Bind(BillTypes);
            pubAppService = Resolve<TelriDor.Web.BillPublicService.Common.IPublicAppService>();
            billManager = Resolve<ISelfMadeBillManager>();
        }
        public TelriDor.Web.BillPublicService.Common.IPublicAppService pubAppService { get; }

        /// <summary>
        /// Always SELFMADE_QCBILL_VCHTYPE; it tags loads, saves and lookups made from this page.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.SELFMADE_QCBILL_VCHTYPE; }
        }
        public ISelfMadeQCBillAppService qcBillAppService { get; }
        public override void Initialize()
        {
            base.Initialize();
            // Stays false unless the PQ send branch below sets it from the FormulaRecalc setting.
            Context["FirstRefreshFormula"] = false;
            // A positive BillNumberId takes precedence, so IsPQSendGenBill is ignored when an
            // existing bill is opened.
            if (pageParams.BillNumberId > 0)
            {
                Context["Bill"] = qcBillAppService.LoadBill(new LoadBillBaseDto { BillNumberID = pageParams.BillNumberId, BillType = BillTypes.ToInt() });
            }
            else if (pageParams.IsPQSendGenBill)
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // The source here is the PQ send bill, so its bill type is passed rather than this
                // page's; FromBillnumberId and FromIds pick the source bill and the rows to take
                // from it.
                Context["Bill"] = qcBillAppService.PQSendGenQCBill(new LoadSelfMadePQSendBillInput
                {
                    BillNumberID = pageParams.FromBillnumberId,
                    Ids = pageParams.FromIds,
                    BillType = BillType.SELFMADE_PQSENDBILL_VCHTYPE.ToInt(),
                });
            }
            else
            {
                // An id of -1 asks for a new, unsaved bill of this type.
                Context["Bill"] = qcBillAppService.NewBill(new LoadBillBaseDto { BillNumberID = -1, BillType = BillTypes.ToInt() });
            }
            // Only the value 1 hides the block; any other value, including 0, shows it.
            if (pageParams.IsShow == 1)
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
            // MinValue and MaxValue give the widest possible date range.
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;
            // True only when the setting allows editing the employee and the user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["ShowBillIsCustom"] = true;
            // These three flags each need their own setting and AllowDateGoodsnumberCosting, which
            // is called once per flag.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // For example, a Gridtype of 2 or 4 shows the discount and a Gridtype of 3 hides it.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = true;
            Context["CloseVisible"] = true;
            Context["AllowProcessFunction"] = UserConfigSetting.allowprocessfunction;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;
            string ini = Request.QueryString["ini"];
            // Only an exact "1" takes the compact layout; a missing, empty or other value falls to
            // the default heights.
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
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }
        [WebMethod]
        [MethodAuthority(SelfMadeQCBillPagePowerItem.SaveDraft)]
        [BillOperationLog(operationtype: BillOperationType.Add)]
        public BillResultOutput Save(SelfMadeQCBill_SaveDto input)
        {
            try
            {
                // Reviser is stamped only for a bill that already exists (positive id); a new bill
                // keeps whatever the client sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                // The mapper pairs the input with this page's bill type for the manager's Save.
                var billMapper = new DefaultBillObjectMapper<SelfMadeQCBill_SaveDto>(input, BillTypes);
                return this.billManager.Save<SelfMadeQCBill_SaveDto>(billMapper);
            }
            catch (ValidationException e)
            {
                // Errors from every failing object are merged into one result list; exceptions of
                // other types are not caught here.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [MethodAuthority(SelfMadeQCBillPagePowerItem.SaveDraft)]
        [BillOperationLog(operationtype: BillOperationType.AuditedPass)]
        public BillResultOutput Audit(SelfMadeQCBill_SaveDto input)
        {
            try
            {
                // Audit uses the same save path as Save, with the audit flag, auditor and check
                // time set on the input first.
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                input.CheckTime = DateTime.Now;
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                var billMapper = new DefaultBillObjectMapper<SelfMadeQCBill_SaveDto>(input, BillTypes);
                return this.billManager.Save<SelfMadeQCBill_SaveDto>(billMapper);
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        [MethodAuthority(SelfMadeQCBillPagePowerItem.Modify)]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // The bill type comes from the caller, not from BillTypes.
            return qcBillAppService.ReverseAudit(billnumberid, billType);
        }

        [WebMethod]
        public TelriDor.Web.BillPublicService.Common.Dto.BillAssist GetBillAssist(TelriDor.Web.BillPublicService.Common.Dto.BillAssist billAssist)
        {
            return pubAppService.GetBillAssist(billAssist);
        }
        [WebMethod]
        public SelfMadeQCBillOutput LoadBill(long billnumberId)
        {
            // Same request as the first branch of Initialize, for client-side reloads.
            return qcBillAppService.LoadBill(new LoadBillBaseDto { BillNumberID= billnumberId, BillType=BillTypes.ToInt()});
        }
        [WebMethod]
        public SelfMadeQCBillOutput LoadPQSendBill(LoadSelfMadePQSendBillInput input)
        {
            // The input is passed on unchanged, so the caller must set its BillType; Initialize
            // sets it itself.
            return qcBillAppService.LoadPQSendBill(input);
        }
        [WebMethod]
        public string GetBillCode(TelriDor.Web.BillPublicService.Common.Dto.BillCodeDto bill)
        {
            return pubAppService.GetBillCode(bill);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // When a key is missing, the defaults are -1, 1 and false; the key "falg" must match
            // what the client sends.
            var billNumberID = param.GetValue("billNumberID", -1L);
            var falg = param.GetValue("falg", 1);
            var isIni = param.GetValue("IsIni", false);
            return pubAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
        [WebMethod]
        public TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto RefreshUIAfterSave(TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto refreshparams)
        {
            // Builds a fresh header for the next bill from the header values returned after a
            // save.
            return pubAppService.NewBill(BillTypes, refreshparams);
        }
        [WebMethod]
        public TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDto GetNewBillData(HashObject param)
        {
            // _IsIni is set on the shared service instance before NewBill reads it, so this order
            // matters.
            pubAppService._IsIni = param.GetValue("IsIni", false);
            return pubAppService.NewBill(BillTypes);
        }
        [WebMethod]
        public List<TelriDor.Web.BillPublicService.Common.Dto.BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return pubAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return pubAppService.GetBaseData(typeid, type);
        }
        [WebMethod]
        public int CheckGenRejectBill(int billNumberID)
        {
            // The result code of the service's check is returned to the client as is.
            return this.qcBillAppService.CheckGenSelfMadeRejectBill(billNumberID);
        }
        /// <summary>
        /// 生成生产半成品入库单
        /// </summary>
        [WebMethod]
        public ResultOutput CheckGenReceiveBill(string checkIds)
        {
            // The ids string is passed unchanged; the service parses and checks it.
            return this.qcBillAppService.CheckGenReceiveBill(checkIds);
        }
    }
        
}
