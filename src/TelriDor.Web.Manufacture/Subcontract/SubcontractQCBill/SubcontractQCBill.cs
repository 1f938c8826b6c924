/*
 * Serves the subcontract quality-check bill page: Initialize builds the bill and the display flags
 * before the page renders, and the web methods answer the page's later calls. The constructor
 * resolves three services, the QC-bill app service, the shared public service and the subcontract
 * bill manager, and every later method uses one of them. Initialize gets the bill in one of three
 * ways: it loads a saved bill, generates one from a source send bill, or starts a blank one. Save
 * and Audit both stamp the input with the session user and give it to the bill manager. Both turn
 * validation failures into an error result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQC.Dtos.Save;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCBill
{
    ///<summary>
    /// 委外质检
    /// </summary>
    [AuthorityProvider(typeof(SubcontractQCBillLimitValidator), SubcontractQCBillPagePowerItem.SeePage)]
    public class SubcontractQCBill : BillBaseController<SubcontractQCBillPageParams>, IBillPages
    {
        #region 构造函数
        public SubcontractQCBill()
        {
            // Bind is given this page's bill type right after resolving, before Initialize or any
            // web method calls the service.
            qcBillAppService = base.Resolve<ISubcontractQCBillAppService>();
            qcBillAppService.Bind(BillTypes);
            pubAppService = base.Resolve<IPublicAppService>();
            billManager = base.Resolve<ISubcontractBillManager>();
        }

        /// <summary>
        /// Getter-only, so it is set once in the constructor and shared by every call on this
        /// controller.
        /// </summary>
        public IPublicAppService pubAppService { get; }

        /// <summary>
        /// Assigned only in the constructor. Save and Audit both write through it.
        /// </summary>
        protected ISubcontractBillManager billManager;

        public override void Initialize()
        {
            base.Initialize();

            // This stays false unless the bill is generated from a send bill, where the user's
            // formula-recalc setting decides it.
            Context["FirstRefreshFormula"] = false;
            // A positive id always wins. IsPQSendGenBill is only looked at when there is no saved
            // bill to load.
            if (pageParams.BillNumberId > 0)
            {
                Context["Bill"] = qcBillAppService.LoadBill(new LoadBillBaseDto
                {
                    BillNumberID = pageParams.BillNumberId,
                    BillType = BillTypes.ToInt()
                });
            }
            else if (pageParams.IsPQSendGenBill)
            {
                Context["FirstRefreshFormula"] = UserConfigSetting.FormulaRecalc;
                // The source bill id and the selected row ids come from the page parameters, and
                // BillType is the fixed code 827 rather than this page's BillTypes.
                Context["Bill"] = qcBillAppService.PQSendGenQCBill(
                    new LoadSubcontractPQSendBillInput
                    {
                        BillNumberID = pageParams.FromBillnumberId,
                        Ids = pageParams.FromIds,
                        BillType = 827,
                    });
            }
            else
            {
                // An id of -1 is never positive, so Save later treats this bill as new and sets no
                // reviser.
                Context["Bill"] = qcBillAppService.NewBill(
                        new LoadBillBaseDto
                        {
                            BillNumberID = -1,
                            BillType = BillTypes.ToInt()
                        });
            }
            // Only an IsShow of exactly 1 picks MyFlexBlock and hides the section. Any other
            // value, 0 included, picks MyFlexBlock2 and shows it.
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
            Context["StartDate"] = DateTime.MinValue;
            Context["EndDate"] = DateTime.MaxValue;

            // Administrators always get false here, whatever the edit-employee setting says.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;

            Context["ShowBillIsCustom"] = true;

            // Each of these three flags also needs AllowDateGoodsnumberCosting, which is called
            // once per flag, so three times per page load.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && pubAppService.AllowDateGoodsnumberCosting();
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;

            // Discount columns appear only for Gridtype values 2 and 4.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = true;
            Context["CloseVisible"] = true;
            Context["AllowProcessFunction"] = UserConfigSetting.allowprocessfunction;
            Context["BasicUnitVisible"] = false;
            Context["BasicUnitNumVisible"] = false;

            // This reads the raw ini query value rather than pageParams. Only the exact string "1"
            // gives heights 345/245 with no line. Null, empty or any other value gives 310/290
            // with the line shown.
            string ini = Request.QueryString["ini"];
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
        #endregion

        #region 属性
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes
        {
            // Fixed for this page, and passed to every load, save and navigation call below.
            get { return BillType.SUBCONTRACT_QCBILL_VCHTYPE; }
        }

        public ISubcontractQCBillAppService qcBillAppService { get; }
        #endregion

        #region 功能实现

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(SubcontractQCBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractQCBill_SaveDto input)
        {
            try
            {
                // The reviser is stamped only on a bill that already has an id. A new bill keeps
                // whatever Reviser the input already carried.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }

                // The mapper pairs the input with this page's bill type so the manager knows which
                // bill it is saving.
                return billManager.Save(new DefaultBillObjectMapper<SubcontractQCBill_SaveDto>(input, this.BillTypes));
            }
            catch (ValidationException e)
            {
                // Errors from every failing object are flattened into one list and returned as the
                // result. Exceptions of any other type propagate to the caller.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        ///审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog((BillOperationType)20)]
        public BillResultOutput Audit(SubcontractQCBill_SaveDto input)
        {
            try
            {
                // Audit saves through the same manager path as Save, after setting the audit flag,
                // the auditor and the check time.
                input.IfAudit = 1;
                input.Auditor = SessionManager.EID;
                // The check time is the web server's local clock at the moment of the call.
                input.CheckTime = DateTime.Now;

                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }

                return billManager.Save(new DefaultBillObjectMapper<SubcontractQCBill_SaveDto>(input, this.BillTypes));
            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="billnumberid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput ReverseAudit(long billnumberid, BillType billType)
        {
            // The bill type comes from the caller instead of this page's BillTypes.
            return qcBillAppService.ReverseAudit(billnumberid, billType);
        }

        /// <summary>
        /// 获取单据辅助信息
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return pubAppService.GetBillAssist(billAssist);
        }

        [WebMethod]
        public SubcontractQCBillOutput LoadBill(long billnumberId)
        {
            // This is the same load as Initialize's first branch, so the page can reload a bill
            // after it has rendered.
            return qcBillAppService.LoadBill(new LoadBillBaseDto
            {
                BillNumberID = billnumberId,
                BillType = BillTypes.ToInt()
            });
        }

        [WebMethod]
        public SubcontractQCBillOutput LoadPQSendBill(LoadSubcontractPQSendBillInput input)
        {
            return qcBillAppService.LoadPQSendBill(input);
        }

        /// <summary>
        /// 获取编码
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return pubAppService.GetBillCode(bill);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public System.Data.DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to id -1, falg 1 and IsIni false. These go to the public
            // service together with this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return pubAppService.GetLastOrNextBillInfo(this.BillTypes, billNumberID, falg, IsIni);
        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The new header is built from the header the page sends after a save.
            return pubAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // IsIni is set on the shared service before NewBill reads it, and it stays set on that
            // service object for later calls.
            pubAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return pubAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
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
            // The service's integer result is returned unchanged for the page to read.
            return qcBillAppService.CheckGenSubcontractRejectBill(billNumberID);
        }

        [WebMethod]
        public ResultOutput CheckGenReceiveBill(string checkIds)
        {
            // The ids arrive as one string and are passed on as one string, without being split
            // here.
            return qcBillAppService.CheckGenReceiveBill(checkIds);
        }

        #endregion
    }
}
