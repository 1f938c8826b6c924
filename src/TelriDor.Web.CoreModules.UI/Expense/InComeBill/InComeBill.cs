/*
 * Serves the other-income bill page and its initial-balance variant. The constructor reads the ini
 * query value and resolves two services. Initialize puts into Context the bill to show and a set
 * of display flags. The WebMethod members answer page calls, mostly by passing them straight to
 * PublicAppService or InComeBillAppService. The _IsIni flag on PublicAppService is shared state:
 * the constructor, Initialize and GetNewBillData each set it before a bill is built. Save and Pass
 * turn validation failures into a result object, and GridColumnsConfig builds per-user grid column
 * states from a rights table.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill;
using TelriDor.Web.CoreModules.Application.Expense.InComeBill.Dtos;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.CoreModules.UI.Expense.InComeBill
{
    /// <summary>
    /// 此此页面由代码工具生成，请勿忘记和删除对应html文件。
    /// </summary>
    [NeedLogin()]
    [AuthorityProvider(typeof(InComeBillLimitValidator), InComeBillPagePowerItem.SeePage)]
    public class InComeBill : BillBaseController<InComeBillPageParams>, IBillPages, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns
    {

        //构造函数等需要的属性，包含如下：
        public BillType BillTypes
        {
            // Fixed bill type for this page; the constructor binds InComeBillAppService to it, and
            // NewBill, RefreshUIAfterSave and GetLastOrNextBillInfo pass it on.
            get
            {
                return BillType.OTHER_INCOME_VCHTYPE;
            }
        }

        /// <summary>
        /// Resolved once in the constructor and bound to BillTypes there; Save, Pass, Auditing and
        /// LoadBill all go through it.
        /// </summary>
        public IInComeBillAppService InComeBillAppService { get; }
        /// <summary>
        /// Resolved in the constructor; its _IsIni flag is changed by the constructor, Initialize
        /// and GetNewBillData, and each NewBill call on this instance runs after the latest change.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        #region 构造函数
        public InComeBill()
        {

            // Only the exact value "1" selects initial-balance mode; a missing parameter or any
            // other value leaves _IsIni false.
            string ini = Request.QueryString["ini"];
            bool _IsIni = false;
            if (ini == "1")
            {
                _IsIni = true;
            }

            // Binding happens right after resolving, so every later call on this service works on
            // other-income bills.
            InComeBillAppService = Resolve<IInComeBillAppService>();
            InComeBillAppService.Bind(this.BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
            // Set here, before Initialize or any page call builds a bill, so the first NewBill
            // already runs with the mode chosen by the query string.
            PublicAppService._IsIni = _IsIni;
        }

        /// <summary>
        /// Builds the title from the same ini query value as the constructor. With ini=1 the base
        /// title gets the initial-balance prefix. A missing value is turned into an empty string
        /// and yields the base title, as does any other value.
        /// </summary>
        private string getTitle()
        {
            string ini = Request.QueryString["ini"];
            if (ini == null)
            {
                ini = "";
            }
            string title = "其他收入单";
            if ("1" == ini)
            {
                title = "期初" + title;
            }
            return title;
        }
        #endregion
        #region 初始化方法
        public override void Initialize()
        {
             //调用基类初始化方法（请勿删除）
            base.Initialize();

            // With no page parameters, or with a BillNumberId of 0 or less, a blank bill of this
            // type is created; a positive BillNumberId loads that stored bill through LoadBill
            // instead.
            if (this.pageParams == null)
            {

                Context["Bill"] = PublicAppService.NewBill(BillType.OTHER_INCOME_VCHTYPE);
            }
            else
            {
                if (pageParams.BillNumberId > 0)
                {
                    long BillNumberId = pageParams.BillNumberId;
                    var result = LoadBill(BillNumberId);
                    Context["Bill"] = result;
                    // A loaded bill decides the mode itself: its IsIni replaces the flag taken
                    // from the query string, so later NewBill calls on this instance follow the
                    // stored bill. The title set below still comes from the query string.
                    PublicAppService._IsIni = result.IsIni;
                }
                else
                {
                    Context["Bill"] = PublicAppService.NewBill(this.BillTypes);
                }
            }
            // IsShow equal to 1 selects the MyFlexBlock style with isshow false; no parameters or
            // any other IsShow value gives MyFlexBlock2 with isshow true.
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
            Context["title"] = this.getTitle();
            Context["GridReadOnly"] = false;
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsT9Version"] = TelriDor.Web.Core.VersionInfo.IsS9Version();
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            // Uses the same method the page can call later, so the first currency list matches
            // what later requests return.
            Context["Currencies"] = this.GetAccountCurrency();
            Context["ntotalVisible"] = true;
            Context["baseVisible"] = true;
            Context["ShowAuditBillProcess"] = false;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"]=false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

        }
        #endregion


        #region Ajax方法

        /// <summary>
        /// Returns a new bill of this page's type, built by PublicAppService from the header the
        /// page sends after saving.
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

        [WebMethod]
        public BtypeMonthDayDto GetBtypeMonthDay(int bid)
        {
            return PublicAppService.GetBtypeMonthDay(bid);
        }

        [WebMethod]
        public string GetAccounIsUse(string aids, string afullnames)
        {
            return PublicAppService.GetAccounIsUse(aids, afullnames);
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
        public List<ATypeDetailEntity> GetMultAtype(long billNumberID, int billtype)
        {
            return PublicAppService.GetMultAtype(billNumberID, billtype);
        }
        /// <summary>
        /// Inverts the draft argument before passing it on: draft 1 becomes 0 and every other
        /// value, 0 included, becomes 1. For example, IsPrintTipRequired(x, 1) asks the service
        /// with 0.
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int _draft = 0;
            if (draft == 1)
            {
                _draft = 0;
            }
            else
            {
                _draft = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, _draft);
        }
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// Passed straight to the bill service with no authority attribute and no catch, so a
        /// ValidationException raised here reaches the caller unchanged.
        /// </summary>
        [WebMethod]
        public BillResultOutput Auditing(InComeBillInput inComeBill)
        {
            return InComeBillAppService.Auditing(inComeBill);
        }


        /// <summary>
        /// Requires the SaveDraft authority and is logged as a modify operation. A
        /// ValidationException becomes a normal result: the errors of every object in it are
        /// flattened into one list, so two objects with two errors each give four items. Other
        /// exceptions are not caught.
        /// </summary>
        [WebMethod]
        [MethodAuthority(InComeBillPagePowerItem.SaveDraft, null)]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(InComeBillInput InComeBill)
        {
            try
            {
                return InComeBillAppService.Save(InComeBill);
            }
            catch (ValidationException ex)
            {
                var list = ex.Objects.SelectMany(i => i.Errors).ToList();
                return list.AsResult();
            }
        }

        /// <summary>
        /// Same flow as Save, but it calls Pass, requires the Pass authority and is logged as a
        /// pass operation.
        /// </summary>
        [WebMethod]
        [MethodAuthority(InComeBillPagePowerItem.Pass, null)]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(InComeBillInput InComeBill)
        {
            try
            {
                return InComeBillAppService.Pass(InComeBill);
            }
            catch (ValidationException ex)
            {
                var list = ex.Objects.SelectMany(i => i.Errors).ToList();
                return list.AsResult();
            }
        }

        /// <summary>
        /// Only the bill number and type are taken from the input; the operator id comes from the
        /// session rather than from the caller.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(InComeBillInput InComeBill)
        {
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = InComeBill.BillNumberID;
            revokeAuditParams.BillType = InComeBill.BillType;
            revokeAuditParams.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        /// <summary>
        /// Builds the same parameters as RevokeAuditBill without the operator id and returns the
        /// provider's IsContainAudit answer.
        /// </summary>
        [WebMethod]
        public bool IsContainAudit(InComeBillInput InComeBill)
        {
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = InComeBill.BillNumberID;
            revokeAuditParams.BillType = InComeBill.BillType;

            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }


        /// <summary>
        /// Also used by Initialize when the page opens an existing bill.
        /// </summary>
        [WebMethod]
        public InComeBillOutput LoadBill(long billnumberId)
        {
            return InComeBillAppService.LoadBill(billnumberId);
        }
        #endregion Ajax方法
        /// <summary>
        /// Reads the rights table for the requested config and the session operator; in each row,
        /// column 0 holds a grid column name and column 1 its setting. Only ntotal, total and
        /// remarks are ever added: setting 1 adds Visible, Visible and setting 2 adds Editable,
        /// Visible. Empty settings, other values and other names add nothing, and a null table
        /// gives an empty collection.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection visiblecolumns = new FxGridColumnsConfigCollection();
            DataTable dt2 = this.PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            List<string> canNotEditDataList = new List<string>() { "ntotal", "total", "remarks" };
            if (dt2 != null)
            {
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    string strvcname = dt2.Rows[i][0].ToString();
                    string strnvisable = dt2.Rows[i][1].ToString();
                    if (!string.IsNullOrEmpty(strnvisable))
                    {
                        // A non-empty setting that is not a whole number makes Convert.ToInt32
                        // throw.
                        int nvisable = Convert.ToInt32(strnvisable);
                        if (canNotEditDataList.Contains(strvcname))
                        {
                            if (nvisable == 1)
                            {
                                visiblecolumns.Add(strvcname, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (nvisable == 2)
                            {
                                visiblecolumns.Add(strvcname, DatafieldStatus.Editable, DatafieldStatus.Visible); ;
                            }
                        }
                    }
                }
            }
            return visiblecolumns;
        }

        /// <summary>
        /// Sets the shared _IsIni flag from the IsIni key (false when absent) before creating the
        /// bill; the flag stays set on the service for later calls on this instance.
        /// </summary>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
           PublicAppService._IsIni = param.GetValue("IsIni", false);
            return PublicAppService.NewBill(BillTypes);

        }

        /// <summary>
        /// Missing keys fall back to billNumberID -1, falg 1 and IsIni false, and the values go to
        /// the service together with this page's bill type.
        /// </summary>
        [WebMethod]

        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            long billNumberID = param.GetValue("billNumberID", -1L);
            int falg = param.GetValue("falg", 1);
            bool IsIni = param.GetValue("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);

        }
    }

    /// <summary>
    /// 页面参数类。
    /// </summary>
    [Serializable]
    public class InComeBillPageParams : BillPageBaseParams
    {
        
    }
}
