/*
 * Serves the edit page for the account credence bill. Initialize puts either a saved bill or a new
 * blank one into the page Context, plus display flags and currency lists. The web methods let the
 * browser save, pass, revoke audits, fetch bill codes, currencies and base data, and step to
 * neighbouring bills. Nearly every call is delegated either to IAccountCredenceBillAppService,
 * which the constructor binds to ACCOUNT_CREDENCE_VCHTYPE, or to IPublicAppService. Save and Pass
 * turn validation exceptions into a result object instead of throwing them. Page access is decided
 * by AccountCredenceBillLimitValidator, which maps each page power item to a LimitSetting value.
 * For viewing the page, it uses an IsVisit check on the bill instead.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.CoreModules.Application.Expense.AccountCredenceBill.Dtos;
using TelriDor.Web.Config;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger;

namespace TelriDor.Web.CoreModules.UI.Expense.AccountCredenceBill
{
    /// <summary>
    /// Login is required, and opening the page needs the SeePage power, which
    /// AccountCredenceBillLimitValidator.Invoke decides.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AccountCredenceBillLimitValidator), AccountCredenceBillPagePowerItem.SeePage)]
    public class AccountCredenceBill : BillBaseController<AccountCredenceBillPageParams>, IBillPages
    {
        /// <summary>
        /// This one fixed type is used for the service bind, for new-bill creation and for the
        /// neighbour lookup.
        /// </summary>
        public BillType BillTypes
        {
            get { return BillType.ACCOUNT_CREDENCE_VCHTYPE; }
        }

        public IAccountCredenceBillAppService AccountCredenceBillAppService { get; }
        public IPublicAppService PublicAppService { get; }

        public AccountCredenceBill()
        {
            AccountCredenceBillAppService = Resolve<IAccountCredenceBillAppService>();
            // Bind runs in the constructor so that every later call on the app service, such as
            // LoadBill, Save and Pass, works on this bill type.
            AccountCredenceBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            bool isExchange = false;
            // A positive BillNumberId opens a saved bill. A value of 0 or below starts a new bill.
            if (pageParams.BillNumberId > 0)
            {
                long billNumberID = pageParams.BillNumberId;
                //根据单据编号查询返回数据
                AccountCredenceBillOutput outputbill = LoadBill(billNumberID);
                // Only a saved bill imported as ExchangeCredence sets IsExchange. New bills always
                // leave it false.
                isExchange = outputbill.ImportType == (int) ImportTypeEnum.ExchangeCredence;
                Context["Bill"] = outputbill;
            }
            else
            {
                //新建单据获取所有信息
                Context["Bill"] = PublicAppService.NewBill(BillTypes);
                isExchange = false;
            }
            // IsShow 1 selects MyFlexBlock and sets isshow to false. Any other value, including 0,
            // gives MyFlexBlock2 and true.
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

            Context["GridReadOnly"] = false;
            Context["IsForeignCurrency"] = TelriDor.Web.Config.UserConfigSetting.IsForeignCurrency;
            // Changing the employee is offered only when the BillEditEmployee setting is on and
            // the user is not an admin.
            Context["IfChangeEmployee"] = TelriDor.Web.Config.UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();
            Context["IsExchange"] = isExchange;
            Context["ShowGridComment"] = true;
            // This is the same currency list as Currencies above, fetched a second time through
            // the web method.
            Context["colmoneytype"] = GetAccountCurrency();
            Context["totalVisible"] = true;
            Context["ShowAuditBillProcess"] = false;//不需要显示审批环节
            Context["ShowPrintOrder"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = false;
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
        }

        /// <summary>
        /// 保存之后刷新
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // The header sent by the client is passed to NewBill, so the fresh bill shown after a
            // save is built from it.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }
        /// <summary>
        /// 账户币种转换
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            return PublicAppService.GetAccountCurrency();
        }

        /// <summary>
        /// 重新获取单据编号
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 是否需要打印单据
        /// </summary>
        /// <param name="billtype"></param>
        /// <param name="draft"></param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // A draft value of 1 sends 0 to the service. Any other value, for example 0 or 2,
            // sends 1.
            int falg = 0;
            if (draft == 1)
            {
                falg = 0;
            }
            else
            {
                falg = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, falg);
        }
        /// <summary>
        /// 获取单据备注等，前提条件单据编号为令一张相同类型的单据
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 根据单据编号，加载单据
        /// </summary>
        /// <param name="billnumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public AccountCredenceBillOutput LoadBill(long billnumberId)
        {
            // Initialize also calls this, so the page and the browser see the same loaded bill.
            return AccountCredenceBillAppService.LoadBill(billnumberId);
        }

        /// <summary>
        /// 审核处理
        /// </summary>
        /// <param name="accountCredenceBill"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(AccountCredenceBillInput accountCredenceBill)
        {
            return AccountCredenceBillAppService.Auditing(accountCredenceBill);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="accountCredenceBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(AccountCredenceBillInput accountCredenceBill)
        {
            try
            {
                // A ValidationException from the service is caught here. The errors of all invalid
                // objects are flattened into one list and returned through AsResult, so the
                // browser gets a failed result rather than an exception. Other exceptions still
                // propagate.
                return AccountCredenceBillAppService.Save(accountCredenceBill);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 过账
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(AccountCredenceBillInput accountCredenceBill)
        {
            try
            {
                // This is handled the same way as Save: validation failures come back as a result,
                // and other exceptions propagate.
                var result = AccountCredenceBillAppService.Pass(accountCredenceBill);
                return result;
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 撤审
        /// </summary>
        /// <param name="accountCredenceBill"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(AccountCredenceBillInput accountCredenceBill)
        {
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = accountCredenceBill.BillNumberId;
            revokeAuditParams.BillType = accountCredenceBill.BillType;
            // The revoking employee is taken from the session, not from the input, so only the
            // bill number and type come from the client.
            revokeAuditParams.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(revokeAuditParams);
        }

        /// <summary>
        /// 判断当前单据是否包含了审核数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public bool IsContainAudit(AccountCredenceBillInput accountCredenceBill)
        {
            RevokeAuditParams revokeAuditParams = new RevokeAuditParams();
            revokeAuditParams.BillnumberID = accountCredenceBill.BillNumberId;
            revokeAuditParams.BillType = accountCredenceBill.BillType;
            // The check uses the same provider and bill keys as RevokeAuditBill, but without an
            // employee.
            return Resolve<IBillAuditingProvider>().IsContainAudit(revokeAuditParams);
        }
        /// <summary>
        /// 组建获取
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取单据信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto GetNewBillData(HashObject param)
        {
            // _IsIni is set on the shared PublicAppService before NewBill and is never reset here,
            // so later calls on that instance see the same value.
            PublicAppService._IsIni = param.GetValue<bool>("IsIni", false);
            var result = PublicAppService.NewBill(this.BillTypes);
            return result;
        }

        /// <summary>
        /// 获取上下张单据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys default to billNumberID -1, falg 1 and IsIni false. The values are
            // passed to the service unchanged.
            var billNumberID = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var isIni = param.GetValue<bool>("IsIni", false);
            return PublicAppService.GetLastOrNextBillInfo(BillTypes, billNumberID, falg, isIni);
        }
    }

    public class AccountCredenceBillLimitValidator : ValidatorIsVisit, ILimitValidator
    {
        /// <summary>
        /// Each name exposed to the page maps to the LimitSetting value for one bill action.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            var list = new BinderLimitList();
            list.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_ACCOUNT_CREDENCE_BILL);
            list.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_ACCOUNT_CREDENCE_PASS);
            list.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_ACCOUNT_CREDENCE_LOAD);
            list.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_ACCOUNT_CREDENCE_PRINT);
            list.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_ACCOUNT_CREDENCE_EXPORT);
            list.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_ACCOUNT_CREDENCE_MODIFY);
            list.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_ACCOUNT_CREDENCE_VIEW);
            list.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_ACCOUNT_CREDENCE_DELETE);
            return list;
        }

        public bool Invoke(ILimitData data)
        {
            var type = (AccountCredenceBillPagePowerItem) data.LimitEnum;
            var pageParams = data.PageParams as AccountCredenceBillPageParams;
            if (type == AccountCredenceBillPagePowerItem.SeePage)
            {
                // Seeing the page goes through IsVisit with the bill type, the bill number, the
                // Bill_CredenceIndex table and the create, load and view limits.
                return IsVisit((int) BillType.ACCOUNT_CREDENCE_VCHTYPE, pageParams.BillNumberId, "Bill_CredenceIndex", LimitSetting.LIMIT_ACCOUNT_CREDENCE_BILL, LimitSetting.LIMIT_ACCOUNT_CREDENCE_LOAD, LimitSetting.LIMIT_ACCOUNT_CREDENCE_VIEW);
            }
            else
            {
                //保存单据
                if (type == AccountCredenceBillPagePowerItem.SaveDraft)
                {
                    // Saving a bill that already has a number needs the modify limit, while saving
                    // a new one needs the create limit.
                    if (getBillNumberID(data) > 0)
                        return LimitSetting.LIMIT_ACCOUNT_CREDENCE_MODIFY;
                    else
                        return LimitSetting.LIMIT_ACCOUNT_CREDENCE_BILL;
                }

                if (type == AccountCredenceBillPagePowerItem.Modify)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_MODIFY;
                }

                if (type == AccountCredenceBillPagePowerItem.Pass)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_PASS;
                }

                if (type == AccountCredenceBillPagePowerItem.Load)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_LOAD;
                }

                if (type == AccountCredenceBillPagePowerItem.Delete)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_DELETE;
                }

                if (type == AccountCredenceBillPagePowerItem.Print)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_PRINT;
                }

                if (type == AccountCredenceBillPagePowerItem.Export)
                {
                    return LimitSetting.LIMIT_ACCOUNT_CREDENCE_EXPORT;
                }

                // Any other power item is allowed here without a limit check.
                return true;
            }
        }
    }

    /// <summary>
    /// This adds nothing to BillPageBaseParams, so the page reads BillNumberId and IsShow from the
    /// base.
    /// </summary>
    public class AccountCredenceBillPageParams : BillPageBaseParams
    {
    }

}
