/*
 * Page controller for the gathering bill, the bill type fixed by BillTypes. Initialize either
 * loads an existing bill or builds a new header, then fills Context with the flags and settings
 * the page reads. The web methods pass requests straight to two services resolved once in the
 * constructor. Bill lookups and shared data go to PublicAppService. Save, pass, load and
 * period-start checks go to GatheringBillAppService. Save, Pass and several checks turn a
 * ValidationException into an error result instead of letting it escape, and GridColumnsConfig
 * decides which of three grid columns are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.Application.Arap.LoadOrderBill;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill;
using TelriDor.Web.CoreModules.Application.Arap.GatheringBill.Dtos;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.FrameWorks.ControlsEx;
using System.Data;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core;
using ValidationException = TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException;
using TelriDor.Web.Core.Billings.Validation;

namespace TelriDor.Web.CoreModules.UI.Arap.GatheringBill
{
    /// <summary>
    /// 收款单页面
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(GatheringBillLimitValidator), GatheringBillPagePowerItem.SeePage)]
    public class GatheringBill : BillBaseController<GatheringBillPageParams>, IBillPages, IGridConfigColumns
    {

        /// <summary>
        /// Always GATHERING_VCHTYPE; it is the type the app service is bound to and the type used
        /// for every new-bill and previous/next lookup below.
        /// </summary>
        public BillType BillTypes { get { return BillType.GATHERING_VCHTYPE; } }


        public IGatheringBillAppService GatheringBillAppService { get; }

        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// Both services are resolved per controller instance, so every web method on one instance
        /// shares them and any state set on them.
        /// </summary>
        public GatheringBill()
        {
            GatheringBillAppService = Resolve<IGatheringBillAppService>();
            // Bind runs here, before any web method can reach the service, so every later call on
            // GatheringBillAppService in this class follows it.
            GatheringBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Only a positive id counts as an existing bill; zero or a negative id takes the
            // new-bill branch.
            if (pageParams.BillNumberId > 0)
            {
                var billnumberId = pageParams.BillNumberId;

                Context["CompleteGoodQtyEnabled"] = false;
                // Reuses the LoadBill web method, so Context["Bill"] holds a GatheringBillOutput
                // here but a BillHeaderDto from NewBill in the other branch.
                var data = LoadBill(billnumberId);

                Context["Bill"] = data;
            }
            else
            {
                Context["Bill"] = NewBill();
            }
            // Only the value 1 selects the double-grid style with isshow false; 0 or any other
            // value selects the flex block with isshow true.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyDoubleGrid2";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }
            Context["GridReadOnly"] = false; //强制表体可写
            Context["RedWordColor"] = string.Empty;
            Context["RedWord"] = string.Empty;
            Context["IsPass"] = false;
            // The employee may be changed on the bill only when the BillEditEmployee setting is on
            // and the current user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            // Calls the same web method the page can call later, so the initial currency list
            // matches a later refresh.
            Context["Currencies"] = GetAccountCurrency();
            Context["IsT9Version"] = VersionInfo.IsS9Version(); ;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["IsFinance"] = UserConfigSetting.Finance;
            Context["monthprocdate"] = StypeMonthProcSetting.MonthProcDate;
            Context["configId"] = 172;
            Context["DisplayBillTypes"] = PublicAppService.GetBillTypeList(null);
            // Assigned for every bill, new or loaded, after the branch above.
            Context["CompleteGoodQtyEnabled"] = true;
            Context["ShowBalanceProcess"] = false;
            Context["ShowAuditBillProcess"] = false;
            Context["ntotalVisible"] = true;
            Context["ShowGridComment"] = true;
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["LIMIT_PTYPE_RECEIVABLEBALANCE_BILL"] = LimitSetting.LIMIT_PTYPE_RECEIVABLEBALANCE_BILL;
        }
        /// <summary>
        /// 保存单据成功后，刷新页面头部显示信息模板
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Uses the NewBill overload that takes the saved header, so the returned header is
            // built from the values the page sends back after a save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        /// <summary>
        /// 获取当前账套的币种
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 获取单据帐户信息
        /// </summary>
        /// <param name="sid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public ACBillAtypeDto GetAtypeInfo(int sid, int billType)
        {
            // The account details depend on both the bill's sid and the bill type passed by the
            // page, not on BillTypes.
            return PublicAppService.GetAtypeInfo(sid, billType);
        }

        /// <summary>
        /// 获取客户应收金额
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="sid"></param>
        /// <param name="cid"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        [WebMethod]
        public YSYFTotalDto GetBtypeArapInfo(int bid, int sid, int cid, int billType)
        {
            // Forwards to GetBtypeNArapInfo with the partner, sid, cid and bill type unchanged,
            // returning the totals DTO.
            return PublicAppService.GetBtypeNArapInfo(bid, sid, cid, billType);
        }

        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取经手人信息
        /// </summary>
        /// <param name="bid"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetBtypeEmployeeInfo(int bid, int eid)
        {
            return PublicAppService.GetBtypeEmployeeInfo(bid, eid);
        }

        /// <summary>
        /// 获取业务伙伴信息
        /// </summary>
        /// <param name="bid"></param>
        /// <returns></returns>
        [WebMethod]
        public BtypeDto GetBtypeInfo(int bid)
        {
            return PublicAppService.GetBtypeInfo(bid);
        }


        /// <summary>
        /// 获取经手人所属客户业务经办人信息
        /// </summary>
        /// <param name="eid"></param>
        /// <returns></returns>
        [WebMethod]
        public EmployeeDto GetEmployeeInfo(int eid)
        {
            return PublicAppService.GetEmployeeInfo(eid);
        }


        /// <summary>
        /// 添加表头自定义字段
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }


        /// <summary>
        /// 获取基础资料
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }


        /// <summary>
        /// 是否弹出单据窗口
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">为1时按未审核处理</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag onto the service's audit flag: draft 1 gives isAudit 0,
            // and any other value, such as 0 or 2, gives isAudit 1.
            int isAudit = 0;
            if (draft == 1)
            {
                isAudit = 0;
            }
            else
            {
                isAudit = 1;
            }
            // The bill type comes from the caller here rather than from BillTypes.
            return PublicAppService.IsPrintTipRequired(billtype, isAudit);

        }


        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // The same BillAssist object type goes in and comes back, with the service filling it.
            return PublicAppService.GetBillAssist(billAssist);
        }


        /// <summary>
        /// 获取新单
        /// </summary>
        /// <returns></returns>
        private BillHeaderDto NewBill()
        {
            // Used by Initialize when no positive bill id is given.
            return PublicAppService.NewBill(BillTypes);
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(GatheringBillInput gatheringBill)
        {
            // Unlike Save and Pass, a ValidationException from the service is not caught here and
            // reaches the caller.
            return GatheringBillAppService.Auditing(gatheringBill);
        }

    
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(GatheringBillPagePowerItem.SaveDraft)]

        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(GatheringBillInput GatheringBill)
        {
            // Save first, then record the bill in physical memory; if Save throws a
            // ValidationException the memory step never runs, and any other exception escapes the
            // method.
            try
            {
                var billResultOutput = GatheringBillAppService.Save(GatheringBill);

                PublicAppService.SetBillPhysicalMemory(GatheringBill);

                return billResultOutput;

            }
            catch (ValidationException e)
            {
                // Collects the errors of every failing object into one flat list and returns it as
                // a result, so the page gets validation failures as data rather than an exception.
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }

        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(GatheringBillPagePowerItem.Pass)]

        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(GatheringBillInput GatheringBill)
        {
            // Same order as Save: pass the bill, then record it in physical memory only when
            // passing succeeded.
            try
            {
                var billResultOutput = GatheringBillAppService.Pass(GatheringBill);

                PublicAppService.SetBillPhysicalMemory(GatheringBill);

                return billResultOutput;

            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }
        }

        /// <summary>
        /// 整单改
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        [MethodAuthority(GatheringBillPagePowerItem.Pass)]

        public BillResultOutput AllModify(GatheringBillInput GatheringBill)
        {
            // Calls the same service Pass as the Pass method and needs the Pass authority, but
            // skips SetBillPhysicalMemory and carries no operation-log attribute.
            try
            {
                return GatheringBillAppService.Pass(GatheringBill);

            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }
        }

        /// <summary>
        /// 取消审核
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(GatheringBillInput GatheringBill)
        {
            // The reversal is keyed by the bill's id and type from the input plus the session's
            // EID; the provider is resolved fresh on every call.
            var revokeAudit = new RevokeAuditParams();
            revokeAudit.BillnumberID = GatheringBill.BillNumberId;
            revokeAudit.BillType = GatheringBill.BillType;
            revokeAudit.EID = SessionManager.EID;

            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAudit);

        }

        /// <summary>
        /// 是否包含审核记录
        /// </summary>
        /// <param name="GatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(GatheringBillInput GatheringBill)
        {
            // Builds the same parameters as RevokeAuditBill but leaves EID unset, since only the
            // bill id and type are used for the check.
            var revokeAudit = new RevokeAuditParams();
            revokeAudit.BillnumberID = GatheringBill.BillNumberId;
            revokeAudit.BillType = GatheringBill.BillType;
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAudit);

        }

        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        [WebMethod]
        public GatheringBillOutput LoadBill(long billnumberId)
        {
            // Also called from Initialize for positive bill ids.
            return GatheringBillAppService.LoadBill(billnumberId);

        }

        /// <summary>
        ///加载关联单据
        /// </summary>
        /// <param name="orderIDs"></param>
        /// <returns></returns>
        [WebMethod]
        public MoneyBill_LoadOrderIndex LoadOrder(OrderBillQueryParamsDto orderIDs)
        {
            // The query DTO of order ids is passed through unchanged to the app service.
            return GatheringBillAppService.LoadOrder(orderIDs);
        }

        /// <summary>
        /// 校验期初单据
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput PassReBalance(GatheringBillInputBalance gatheringBill)
        {
            try
            {
                // Validation errors from the period-start check come back as a result the same way
                // as in Save.
                return GatheringBillAppService.PassReBalance(gatheringBill);

            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }
        }

        /// <summary>
        /// 校验删除期初单据
        /// </summary>
        /// <param name="gatheringBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput DeleteProcess(GatheringBillInput gatheringBill)
        {
            try
            {
                // Wrapped like PassReBalance: a ValidationException becomes an error result and
                // other exceptions propagate.
                return GatheringBillAppService.DeleteProcess(gatheringBill);

            }
            catch (ValidationException e)
            {
                return e.Objects.SelectMany(i => i.Errors).ToList().AsResult();

            }
        }
        #region IGridConfigColumns实现


        /// <summary>
        /// Each row from the rights query holds a column name in field 0 and a status in field 1;
        /// only ntotal, total and remarks are configured, and all other names are ignored.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection collection = new FxGridColumnsConfigCollection();
            var query = PublicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            List<String> listcolumns = "ntotal,total,remarks".Split(',').ToList();
            // A null query returns an empty collection, so no column gets a setting from here.
            if (query != null)
            {
                for (int i = 0; i < query.Rows.Count; i++)
                {
                    var visible = query.Rows[i][0].ToString();
                    var status = query.Rows[i][1].ToString();
                    // An empty status skips the row; a status that is not a number makes
                    // Convert.ToInt32 throw.
                    if (!string.IsNullOrEmpty(status))
                    {
                        int state = Convert.ToInt32(status);
                        if (listcolumns.Contains(visible))
                        {
                            // Status 1 adds the column Visible and Visible; status 2 adds it
                            // Hidden and Visible. For example, a row ("total", "2") adds total as
                            // Hidden, Visible, while status 0 or 3 adds nothing.
                            if (state == 1)//全部在表体可用
                            {
                                collection.Add(visible, DatafieldStatus.Visible, DatafieldStatus.Visible);
                            }
                            else if (state == 2)
                            {
                                collection.Add(visible, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                            }
                        }
                    }
                }
            }
            return collection;
        }
        #endregion


        /// <summary>
        /// 获取新单据数据【目前只有初始化单据在使用】
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // The IsIni flag is written onto the shared service before NewBill reads the new
            // header, and it stays set on that instance for later calls; a missing key gives
            // false.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.NewBill(BillTypes);
        }
        /// <summary>
        /// 加载上一张、下一张数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to billNumberID -1, falg 1 and IsIni false before the lookup
            // runs for this page's bill type.
            long billNumberID = param.GetValue<long>("billNumberID", -1);
            int falg = param.GetValue<int>("falg", 1);
            bool IsIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, IsIni);
        }

        /// <summary>
        /// 获取加载单据URL
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Resolved through the static SelectorUtilsService for whatever bill type the page
            // asks about.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


    }
}
