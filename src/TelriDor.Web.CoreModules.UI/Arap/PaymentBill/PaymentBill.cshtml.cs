/*
 * Sets up the payment bill page controller and the validator that enforces its permissions.
 * PaymentBillLimitValidator publishes the eight LIMIT_PAY_* settings under client keys and, in
 * Invoke, maps each PaymentBillPagePowerItem to one of those settings, with viewing checked
 * through IsVisit. The PaymentBill controller requires login and SeePage rights. Its constructor
 * resolves and binds its two app services, and Initialize then loads or creates the bill and fills
 * the view Context with display flags and settings. The ini query value and a loaded bill both
 * write PublicAppService._IsIni, which GetNewBillData can overwrite later.
 */
namespace TelriDor.Web.CoreModules.UI.Arap.PaymentBill
{
    using Galbenia.Web.Script;
    using TelriDor.Web.BillPublicService.Common;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core;
    using TelriDor.Web.Core.Operator;
    using TelriDor.Web.Core.Operator.Power;
    using TelriDor.Web.Core.Pages;
    using TelriDor.Web.Models;
    using TelriDor.Web.BillPublicService.Common.Dto;
    using TelriDor.Web.Logger.BillOperationLog;
    using TelriDor.Web.CoreModules.Application.Arap.PaymentBill;

    /// <summary>
    /// 结算单参数
    /// </summary>
    public class PaymentBillPageParams : BillPageBaseParams
    {
    }

    public class PaymentBillLimitValidator : ValidatorIsVisit, ILimitValidator, Galbenia.Dependency.ITransientDependency, IPageContextWithLimitSettings
    {
        /// <summary>
        /// Pairs each client-side key with the current value of its LimitSetting, so the page
        /// receives all eight rights at once.
        /// </summary>
        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList limitItems = new BinderLimitList();
            limitItems.AddItems("LimitSetting_BILL", LimitSetting.LIMIT_PAY_BILL);
            limitItems.AddItems("LimitSetting_PASS", LimitSetting.LIMIT_PAY_PASS);
            limitItems.AddItems("LimitSetting_LOAD", LimitSetting.LIMIT_PAY_LOAD);
            limitItems.AddItems("LimitSetting_PRINT", LimitSetting.LIMIT_PAY_PRINT);
            limitItems.AddItems("LimitSetting_EXPORT", LimitSetting.LIMIT_PAY_EXPORT);
            limitItems.AddItems("LimitSetting_MODIFY", LimitSetting.LIMIT_PAY_MODIFY);
            limitItems.AddItems("LimitSetting_VIEW", LimitSetting.LIMIT_PAY_VIEW);
            limitItems.AddItems("LimitSetting_DELETE", LimitSetting.LIMIT_PAY_DELETE);

            return limitItems;
        }

        public bool Invoke(ILimitData data)
        {
            var pageParams = data.PageParams as PaymentBillPageParams;
            PaymentBillPagePowerItem limitEnum = (PaymentBillPagePowerItem)data.LimitEnum;

            if (limitEnum == PaymentBillPagePowerItem.SeePage)
            {
                // Viewing is checked through IsVisit with the payment bill type, the page's bill
                // number and the create, load and view settings.
                return this.IsVisit((int)BillType.PAYMENT_VCHTYPE, pageParams.BillNumberId,
                   "Bill_ARAPIndex",
                   LimitSetting.LIMIT_PAY_BILL,
                   LimitSetting.LIMIT_PAY_LOAD,
                   LimitSetting.LIMIT_PAY_VIEW,
                   true);
            }
            else if (limitEnum == PaymentBillPagePowerItem.SaveDraft)
            {
                // An existing bill (number > 0) needs modify rights to save a draft, and a new one
                // needs create rights; e.g. number 1024 checks LIMIT_PAY_MODIFY, while 0 checks
                // LIMIT_PAY_BILL.
                if ((this.getBillNumberID(data) > 0))
                {
                    return LimitSetting.LIMIT_PAY_MODIFY;
                }
                else
                {
                    return LimitSetting.LIMIT_PAY_BILL;
                }
            }
            else if (limitEnum == PaymentBillPagePowerItem.Modify)
            {
                return LimitSetting.LIMIT_PAY_MODIFY;
            }
            else if (limitEnum == PaymentBillPagePowerItem.Pass)
            {
                return LimitSetting.LIMIT_PAY_PASS;
            }
            else if (limitEnum == PaymentBillPagePowerItem.Load)
            {
                return LimitSetting.LIMIT_PAY_LOAD;
            }
            else if (limitEnum == PaymentBillPagePowerItem.Delete)
            {
                return LimitSetting.LIMIT_PAY_DELETE;
            }
            else if (limitEnum == PaymentBillPagePowerItem.Print)
            {
                return LimitSetting.LIMIT_PAY_PRINT;
            }
            else if (limitEnum == PaymentBillPagePowerItem.Export)
            {
                return LimitSetting.LIMIT_PAY_EXPORT;
            }
            // Any power item not matched above is allowed.
            return true;
        }
    }

    [NeedLogin]
    [AuthorityProvider(typeof(PaymentBillLimitValidator), PaymentBillPagePowerItem.SeePage)]
    public partial class PaymentBill : BillBaseController<PaymentBillPageParams>, IBillPages, TelriDor.Web.FrameWorks.ControlsEx.IGridConfigColumns
    {

        /// <summary>
        /// Fixes this page to the payment bill type; the app services are bound to it and the AJAX
        /// methods pass it on.
        /// </summary>
        public Models.BillType BillTypes
        {
            get
            {
                return BillType.PAYMENT_VCHTYPE;
            }
        }

        public IPaymentBillAppService PaymentBillAppService { get;  }

        public TelriDor.Web.BillPublicService.Common.IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PaymentBill()
        {
            // Only the exact query value "1" sets the flag; any other value or a missing parameter
            // leaves it false.
            var ini = this.Request.QueryString["ini"];
            var isini = false;
            if (ini == "1")
            {
                isini = true;
            }
            // Binds the app service to BillTypes right after resolving it, so its later calls run
            // against the payment bill type.
            PaymentBillAppService= this.Resolve<IPaymentBillAppService>();
            PaymentBillAppService.Bind(this.BillTypes);
            this.PublicAppService = this.Resolve<IPublicAppService>();
            this.PublicAppService._IsIni = isini;
        }

        public override void Initialize() { 
           base.Initialize();
            // A positive BillNumberId loads that bill and lets the bill's own IsIni replace the
            // query-string flag; otherwise a new bill is created.
            if (this.pageParams.BillNumberId > 0)
            {
                var id = this.pageParams.BillNumberId;
                this.Context["CompleteGoodQtyEnabled"] = false;
                var bill = this.LoadBill(id);
                this.Context["Bill"] = bill;
                this.PublicAppService._IsIni = bill.IsIni;
            }
            else
            {
                this.Context["Bill"] = this.NewBill();
            }
            // IsShow 1 selects the MyDoubleGrid2 layout with isshow false; any other value selects
            // MyFlexBlock2 with isshow true.
            if (this.pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyDoubleGrid2";
                this.Context["isshow"] = false;  
            }
            else {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }
            // These defaults describe an editable bill that has not been passed, and the view
            // receives them whether the bill was loaded or newly created.
            this.Context["GridReadOnly"] = false;
            this.Context["RedWordColor"] = string.Empty;
            this.Context["RedWord"] = string.Empty;
            this.Context["IsPass"] = false;
            // True only when the BillEditEmployee setting is on and the user is not an admin.
            this.Context["IfChangeEmployee"] = (UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin);
            this.Context["Currencies"] = GetAccountCurrency();                  //账户币种
            this.Context["IsT9Version"] = VersionInfo.IsS9Version();           //是否是T9版本
            this.Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;//是否启用外币核算   
            this.Context["IsFinance"] = UserConfigSetting.Finance;             //是否是财务客户
            this.Context["monthprocdate"] = StypeMonthProcSetting.MonthProcDate;
            this.Context["configId"] = 174;                                      //表格属性功能ID
            this.Context["DisplayBillTypes"] = this.PublicAppService.GetBillTypeList(null);

            #region 控制控件是否可见
            this.Context["CompleteGoodQtyEnabled"] = true;
            this.Context["ShowBalanceProcess"] = false;
            this.Context["ShowAuditBillProcess"] = false;
            this.Context["ntotalVisible"] = true;
            this.Context["ShowGridComment"] = true;//是否显示使用历史
            this.Context["ShowPrintOrder"] = true;//是否显示套打
            this.Context["QueryAtypeVisible"] = true;
            this.Context["CloseVisible"] = false;
            #endregion

            //上传附件限制设置
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;

            // Exposes the pay-balance right to the view alongside the upload right set above.
            this.Context["LIMIT_PTYPE_PAYBALANCE_BILL"] = LimitSetting.LIMIT_PTYPE_PAYBALANCE_BILL;
        }
    }
}
