/*
 * Serves the sale shared-fee bill page. Initialize picks the bill and fills Context with the
 * display flags the page template reads, and the WebMethods answer the page's later calls. Almost
 * every call passes straight to SharedFeeBillAppService or PublicAppService, which the constructor
 * resolves once. Page access is checked by OutSharedFeeBillPageLimit for SeePage, and Save and
 * Pass each require their own power item. PublicAppService also carries state between calls, since
 * GetNewBillData sets its _IsIni flag before asking for a new bill.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.GridConfigProvider;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill;
using TelriDor.Web.CoreModules.Application.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.CoreModules.Application.Expense.SharedFeeBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.UserDefine.Entity;


namespace TelriDor.Web.CoreModules.UI.Expense.SharedFeeBill
{
    [NeedLogin]
    [AuthorityProvider(typeof(OutSharedFeeBillPageLimit), InSharedFeeBillPagePowerItem.SeePage)]
    public class OutSharedFeeBill : BillBaseController<SharedFeeBillPageParams>, IBillPages
    {
        /// <summary>
        /// This fixed bill type is sent with most service calls and is used to bind
        /// SharedFeeBillAppService.
        /// </summary>
        public BillType BillTypes => BillType.SALESHAREFEEBILL_VCHTYPE;

        public ISharedFeeBillAppService SharedFeeBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        public OutSharedFeeBill()
        {
            // The bill service is bound to BillTypes once, here, before any WebMethod can call it.
            SharedFeeBillAppService = Resolve<ISharedFeeBillAppService>();
            SharedFeeBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();         
            var isshowNtotalAndtotal = false;
            // With no page parameters, or a BillNumberId of zero or less, the page opens on a new
            // bill. Only a positive id loads a saved one.
            if (pageParams == null)
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.SALESHAREFEEBILL_VCHTYPE);   
            }               
            else
            {
                if (pageParams.BillNumberId > 0)
                {
                    var result = LoadBill(pageParams.BillNumberId);
                    Context["Bill"] = result;                   
                    // Totals are flagged only for a loaded bill that is not a draft and has
                    // RedWord 0. For example, Draft false with RedWord 0 gives true, while a draft
                    // or any nonzero RedWord gives false. A new bill always leaves the flag false.
                    isshowNtotalAndtotal = !result.Draft && result.RedWord == 0;
                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(BillType.SALESHAREFEEBILL_VCHTYPE);
                }
            }

            // Fixed display defaults for the template. The entries that vary come from the bill
            // just chosen, the user settings or the version check.
            Context["GridReadOnly"] = false;
            Context["Costing"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["ShowBillUpFile"] = true;
            Context["ShowBillCustom"] = true;
            Context["isloadbill"] = isshowNtotalAndtotal;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["ntotalVisible"] = true;
            Context["totalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            // Gridtype 2 shows discount, 1 shows tax and 4 shows both. For example, Gridtype 3
            // leaves both false.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // This is the saved grid customisation for the bill grid. It is read further down to
            // decide whether the two Ptype columns are shown.
            GridConfigData gridConfigData = ((IGridConfigStoreProvider)new GridCustomConfigStoreProvider()).LoadData("SALESHAREFEEBILL_VCHTYPE_0_gridptype_230");

            // Default captions for the custom numeric columns ud16 to ud25, numbered 1 to 10, all
            // hidden below. The loop that follows may replace both the caption and the visibility.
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

            // Rows from GetBillDiyColumns override the defaults by column name. The caption goes
            // under the name and the visibility under v_ plus the name. A row missing either a
            // column name or a display name is skipped, so its defaults stand.
            foreach (var item in PublicAppService.GetBillDiyColumns("230", 3))
            {
                if (!string.IsNullOrEmpty(item.GetValue<string>("columnname")) && !string.IsNullOrEmpty(item.GetValue<string>("displayname")))
                {
                    Context[item.GetValue<string>("columnname")] = item.GetValue<string>("displayname");
                    Context["v_" + item.GetValue<string>("columnname")] = item.GetValue<bool>("isdisplay");
                }
            }

            // The two Ptype columns turn visible when ColumnsCaption names them. The config must
            // also hold more than one key, so a config holding only ColumnsCaption leaves both
            // hidden.
            if (gridConfigData != null && gridConfigData.Keys.Count > 1 && gridConfigData.Keys.Contains("ColumnsCaption"))
            {
                Dictionary<string, object> CustomColumns = gridConfigData["ColumnsCaption"] as HashObject;
                if (CustomColumns.Keys.Contains("Ptype_pid_Standard"))
                {
                    Context["v_Ptype_pid_Standard"] = true;
                }
                if (CustomColumns.Keys.Contains("Ptype_pid_Type"))
                {
                    Context["v_Ptype_pid_Type"] = true;
                }
            }


        }

        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Asks for a new bill of this type and passes along the header the client sent.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public SharedBill_LoadBillDto LoadBill(long billnumberId)
        {
            return SharedFeeBillAppService.LoadBill(billnumberId, (int)BillTypes);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

      
        /// <summary>
        /// Requires the SaveDraft power item and is logged as a Modify operation. A
        /// ValidationException from the service is flattened into one result holding the errors of
        /// all its objects, so the client gets messages instead of an exception.
        /// </summary>
        [WebMethod]
        [MethodAuthority(InSharedFeeBillPagePowerItem.SaveDraft)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SharedFeeBillInput sharedFeeBillInput)
        {
            try
            {
                return SharedFeeBillAppService.Save(sharedFeeBillInput);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// Follows the same error handling as Save, but is gated by the Pass power item and logged
        /// as Pass.
        /// </summary>
        [WebMethod]
        [MethodAuthority(InSharedFeeBillPagePowerItem.Pass)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SharedFeeBillInput sharedFeeBillInput)
        {
            try
            {
                return SharedFeeBillAppService.Pass(sharedFeeBillInput);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {                     
            // _IsIni must be set from the request before NewBill runs. The value stays on the
            // shared service object for any later call that reads it.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni");
            return PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1 and flag 1. The flag is read from the key
            // falg, so a client sending flag under another key gets 1.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int flag = param.GetValue<int>("falg", 1);
            bool isini = param.GetValue<bool>("IsIni");

            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, flag, isini);
        }

        [WebMethod]
        public IList<UserDefineBillDetailEntity> GetUserDefine(List<UserDefineBillDetailEntity> Details)
        {
            // The list is wrapped in an input for the service, and the same list instance is
            // returned. The caller gets those entries as they stand after GetUserDefine runs, not
            // a value returned by the service.
            SharedUserDefineInput input = new SharedUserDefineInput();
            input.Details = Details;
            SharedFeeBillAppService.GetUserDefine(input);

            return Details; 
        }

       
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public TelriDor.ResultOutput RevokeAuditBill(SharedFeeBillInput saleBill)
        {
            // Audit is revoked through IBillAuditingProvider rather than the bill service. The
            // bill is identified by id and type, plus the session EID. IsContainAudit below builds
            // the same parameters without EID.
            RevokeAuditParams input = new RevokeAuditParams()
            {
                BillnumberID = saleBill.BillNumberID,
                BillType = saleBill.BillType,
                EID = SessionManager.EID,
            };
            IBillAuditingProvider billAuditProvider = Resolve<IBillAuditingProvider>();
            return billAuditProvider.RevokeAuditBill(input);
        }        

        [WebMethod]
        public bool IsContainAudit(SharedFeeBillInput saleBill)
        {
            RevokeAuditParams input = new RevokeAuditParams()
            {
                BillnumberID = saleBill.BillNumberID,
                BillType = saleBill.BillType,
            };
            IBillAuditingProvider billAuditProvider = Resolve<IBillAuditingProvider>();
            return billAuditProvider.IsContainAudit(input);
        }

        /// <summary>
        /// Unlike Save and Pass, this has no power item or log attribute and catches no
        /// ValidationException, so one would reach the caller.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(SharedFeeBillInput saleBill)
        {
            return SharedFeeBillAppService.Auditing(saleBill);
        }

        /// <summary>
        /// The two lookups below pass through unchanged. GetLoadUrl uses the static
        /// SelectorUtilsService, and GetBillAssist uses PublicAppService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }
    }
}
