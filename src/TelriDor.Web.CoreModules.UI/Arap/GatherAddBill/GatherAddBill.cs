/*
 * Serves the receivable-increase bill page, for both ordinary and opening-balance ("ini=1") bills.
 * The constructor resolves a bill-specific app service and a shared public app service, binds the
 * first to this bill type and seeds the opening-balance flag on the second. Initialize then puts
 * either a loaded bill or a new one into Context, along with display and permission flags for the
 * client. The web methods mostly delegate to those two services; Save and Pass turn validation
 * failures into error results instead of exceptions. PublicAppService._IsIni is shared state: the
 * constructor sets it from the query string, and Initialize (for a loaded bill) and GetNewBillData
 * overwrite it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill;
using TelriDor.Web.CoreModules.Application.Arap.GatherAddBill.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Attributes;
using TelriDor.Web.Logger;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.UI.Arap.GatherAddBill
{
    /// <summary>
    /// 应收款增加单
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(GatherAddBillLimitValidator), GatherAddBillPagePowerItem.SeePage)]
    public class GatherAddBill : BillBaseController<GatherAddBillPagerParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// Fixed bill type. It is used to bind the bill service, create new bills, build titles and
        /// step to the previous or next bill.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.GETMONEY_ADD_VCHTYPE; }
        }
        public IGatherAddBillAppService GatherAddBillAppService { get; }
        public IPublicAppService PublicAppService { get; }
        public GatherAddBill()
        {
            // Only the exact value "1" marks an opening-balance bill; a missing or any other value
            // gives false.
            string ini = Request.QueryString["ini"];
            bool isIni = false;
            if (ini == "1") isIni = true;
            GatherAddBillAppService = Resolve<IGatherAddBillAppService>();
            // Bind must run right after Resolve so that every later call on the bill service works
            // on this bill type.
            GatherAddBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            PublicAppService._IsIni = isIni;
        }

        /// <summary>
        /// Builds the page title. For example, ini=1 yields the title with the 期初 prefix; a missing
        /// ini is first turned into "" so the comparison simply fails.
        /// </summary>
        string getTitle()
        {
            string ini = Request.QueryString["ini"];
            if (ini == null) ini = "";
            string title = "应收款增加单";
            if (ini == "1") title = "期初" + title;

            return title;
        }

        public override void Initialize()
        {
            base.Initialize();

            // A positive BillNumberId opens an existing bill; zero or a negative id starts a new
            // blank bill.
            if (pageParams.BillNumberId > 0)
            {
                var billData = LoadBill(pageParams.BillNumberId);
                Context["Bill"] = billData;
                // The stored bill's own flag replaces the query-string value, so later service
                // calls follow the saved bill.
                PublicAppService._IsIni = billData.IsIni;
            }
            else
            {
                Context["Bill"] = PublicAppService.NewBill(BillType.GETMONEY_ADD_VCHTYPE);
            }

            // IsShow 1 selects the MyFlexBlock style and sets isshow to false; any other value
            // selects MyFlexBlock2 and sets isshow to true.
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

            Context["title"] = getTitle();
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            // Employees on the bill can be changed only when the config allows it and the user is
            // not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = GetAccountCurrency();
            Context["IsT9Version"] = TelriDor.Web.Core.VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["IsFinance"] = UserConfigSetting.Finance;
            Context["configId"] = 168;
            Context["ntotalVisible"] = true;
            Context["ShowGridComment"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            // Import is offered only on opening-balance bills and only when the opening-balance
            // import limit is granted.
            Context["Import"] = PublicAppService._IsIni && LimitSetting.LIMIT_INI_BILL_IMPORT;
        }

        /// <summary>
        /// Reads the Value column of the first Sys_SType_UserConfig row with ConfigNo '1' for the
        /// given SID. SID is bound as a parameter, and the context is disposed before the row is
        /// returned.
        /// </summary>
        public IHashObject GetIniSflag(int SID)
        {
            IHashObject info = null;
            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@SID", SID);
                info = db.SelectFirstRow("SELECT Value FROM Sys_SType_UserConfig WHERE  ConfigNo = '1' AND SID = @SID ", param);
            }
            return info;
        }

        #region 页面初始方法

        /// <summary>
        /// Also called by Initialize to fill Context["Bill"] when an existing bill is opened.
        /// </summary>
        [WebMethod]
        public GatherAddBillOutput LoadBill(long billnumberId)
        {
            return GatherAddBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// Builds a fresh bill header from the header values the client sends back after a save, so
        /// the page can continue with a new bill.
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }
        #endregion

        /// <summary>
        /// 根据选择往来单位获取账期相关信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            return PublicAppService.GetBtypeArapInfo(bid, sid, cid, billType);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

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

        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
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

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// Delegates directly. Unlike Save and Pass, it does not convert ValidationException into a
        /// result.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(GatherAddBillInput gatherAddBill)
        {
            return GatherAddBillAppService.Auditing(gatherAddBill);
        }

        /// <summary>
        /// The SaveDraft authority is checked by GatherAddBillLimitValidator. That check needs the
        /// modify right for an existing bill and the add right for a new one.
        /// </summary>
        [WebMethod]

        [MethodAuthority(GatherAddBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(GatherAddBillInput GatherAddBill)
        {
            try
            {
                return GatherAddBillAppService.Save(GatherAddBill);
            }
            catch (ValidationException exception)
            {
                // Errors from every failing object are flattened into one list, so the client gets
                // all messages in a single result.
                return
                    exception.Objects.SelectMany(i => i.Errors)
                        .ToList()
                        .AsResult();
            }
        }

        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(GatherAddBillInput GatherAddBill)
        {
            // The revoke request carries the bill id and bill type from the input, plus the
            // employee of the current session.
            var revokeParams = new RevokeAuditParams();
            revokeParams.BillnumberID = GatherAddBill.BillNumberId;
            revokeParams.BillType = GatherAddBill.BillType;
            revokeParams.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeParams);
        }

        [WebMethod]
        public bool IsContainAudit(GatherAddBillInput GatherAddBill)
        {
            // Same bill id and type as the revoke request, without an employee, and only asks
            // whether the bill has audit records.
            var revokeParams = new RevokeAuditParams();
            revokeParams.BillnumberID = GatherAddBill.BillNumberId;
            revokeParams.BillType = GatherAddBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeParams);
        }

        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps draft 1 to type 0 and any other draft value to type 1 before asking the
            // service.
            int type = 0;
            if (draft == 1)
            {
                type = 0;
            }
            else
            {
                type = 1;
            }

            return PublicAppService.IsPrintTipRequired(billtype, type);
        }

        [WebMethod]
        [MethodAuthority(GatherAddBillPagePowerItem.Pass, null)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(GatherAddBillInput GatherAddBill)
        {
            try
            {
                return GatherAddBillAppService.Pass(GatherAddBill);
            }
            catch (ValidationException exception)
            {
                return
                    exception.Objects.SelectMany(i => i.Errors)
                        .ToList()
                        .AsResult();
            }
        }

        /// <summary>
        /// Each row of the rights table gives a column name (field 0) and a visibility code (field
        /// 1). Only ntotal, total and remarks are considered. Code 1 hides the column and code 2
        /// shows it; both make it read-only. For example, ("total","2") makes total visible and
        /// read-only, while ("qty","1"), an empty code or code 0 adds nothing.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection configs = new FxGridColumnsConfigCollection();
            DataTable dt = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            var columnList = "ntotal,total,remarks".Split(',').ToList();
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string column = dt.Rows[i][0].ToString();
                    string visible = dt.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(visible))
                    {
                        var v = Convert.ToInt32(visible);
                        if (columnList.Contains(column))
                        {
                            if (v == 1)
                            {
                                configs.Add(column, DatafieldStatus.Hidden, DatafieldStatus.ReadOnly);
                            }
                            else if (v == 2)
                            {
                                configs.Add(column, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                            }
                        }
                    }
                }
            }
            return configs;
        }
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The flag is set before NewBill so that the new bill is created as an opening-balance
            // bill or an ordinary one as requested.
            PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }

        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // The defaults are billNumberID -1, falg 1 and IsIni false; they are passed unchanged
            // to the service, which picks the neighbouring bill.
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool isIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
    }
}
