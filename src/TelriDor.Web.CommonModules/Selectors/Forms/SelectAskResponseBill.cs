/*
 * Sets up a bill selector for price-query and price-response bills. Initialize fills pageParams
 * with a date range from the month-processing date to today. It derives money-bill flags from the
 * source bill type and chooses the template key and column labels by bill type. Last, it hands
 * pageParams to the data provider. InitializeContext supplies the filter defaults and captions
 * that the page binds to: dates, audit states, currency options and deal-state choices. GetLoadUrl
 * is exposed as a web method and delegates to the shared selector service.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using AutoMapper;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;
using Galbenia;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectAskResponseBill :
            SelectBillBaseController<SelectAskResponseBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The default search window runs from the month-processing date to the current date,
            // formatted through FormatCN.
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();

            this.Context["SourceBillType"] = this.pageParams.SourceBillType;
            this.Context["IsLoadSelf"] = this.pageParams.IsLoadSelf;
            this.Context["BillType"] = this.pageParams.BillType;
            // Source bill types 4, 66, 189 and 190 count as money bills. For these the audit-state
            // filter is hidden and its default is 1 instead of 0.
            var _isMoneyBill = this.pageParams.SourceBillType == 4 || this.pageParams.SourceBillType == 66 || this.pageParams.SourceBillType == 189 || this.pageParams.SourceBillType == 190;
            this.Context["IsMoneyBill"] = _isMoneyBill;
            this.Context["IsUndepositCheck"] = _isMoneyBill;    // 是否是未到期支票选择
            this.Context["ShowAuditState"] = !_isMoneyBill;
            this.Context["AuditDefaultValue"] = _isMoneyBill ? 1 : 0;
            this.Context["Currencies"] = this.GetCurrencies();

            this.Context["cid"] = this.pageParams.Cid;

            //询价单185 报价单184
            if (this.pageParams.BillType == (int)BillType.PRICEQUERY_VCHTYPE)
            {
                // The template key ends in the bill type number, 185 here, and the labels refer to
                // receiving.
                this.Context["SelectAskResponsebill"] = "SelectAskResponsebill185";
                this.Context["repname"] = "询价单列表";
                this.Context["ktitle"] = "收货仓库：";
                this.Context["datetitle"] = "收货时间";
                this.Context["qtyname"] = "已收货数量";
            }
            else if (this.pageParams.BillType == (int)BillType.PRICERESPONSE_VCHTYPE)
            {
                this.Context["SelectAskResponsebill"] = "SelectAskResponsebill184";//报价单 
                this.Context["repname"] = "报价单列表";
                this.Context["ktitle"] = "出货仓库：";
                this.Context["datetitle"] = "交货时间";
                this.Context["qtyname"] = "已发货数量";
            }
            else
            {
                // Any bill type other than the two handled above falls back to the price-query
                // template and receiving labels.
                this.Context["SelectAskResponsebill"] = "SelectAskResponsebill185";
                this.Context["repname"] = "询价单列表";
                this.Context["ktitle"] = "收货仓库：";
                this.Context["datetitle"] = "收货时间";
                this.Context["qtyname"] = "已收货数量";
            }

            // The audit filter is cleared and the deal state is set to "0" before pageParams is
            // handed to the data provider, so these values are already in place when the provider
            // receives it.
            this.pageParams.IfAudit = "";
            this.pageParams.AskResponseState = "0";
            this.Context["SelectAskResponseBillDs"] = new SelectAskResponseBillDataProvider(this.pageParams);
        }

        /// <summary>
        /// Returns the received-side caption when the source bill type is 4 or 16, or when the bill
        /// type is 300. Otherwise it returns the paid-side caption. For example, source type 16
        /// with bill type 185 gives "订金实收金额".
        /// </summary>
        private string GetTotalinmoneyCaption(int sourceBillType, int BillType)
        {
            if (sourceBillType.IsContain(4, 16) || BillType.IsContain(300))
            {
                return "订金实收金额";
            }
            else
            {
                return "订金实付金额";
            }
        }
        /// <summary>
        /// Uses the same test as GetTotalinmoneyCaption, so the unpaid caption always matches the
        /// deposit caption: "未收" pairs with the received wording and "未付" with the paid wording.
        /// </summary>
        private string GetUnpaidDepositCaption(int sourceBillType, int BillType)
        {
            if (sourceBillType.IsContain(4, 16) || BillType.IsContain(300))
            {
                return "未收";
            }
            else
            {
                return "未付";
            }
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("auditlist", auditBindList(), false);
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);
            // The default deal state 0 matches the first item of AskResponseState. That item is
            // also the only one built with true as its third argument.
            int _defaultValue = 0;
            item.AddContext("TotalInMoneyCaption", GetTotalinmoneyCaption(pageParams.SourceBillType, this.pageParams.BillType), false);
            item.AddContext("UnpaidDepositCaption", GetUnpaidDepositCaption(pageParams.SourceBillType, this.pageParams.BillType), false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("askResponseState", this.AskResponseState().Items, false);
            item.AddContext("Default_SelectAskResponseState", _defaultValue, false);
        }

        /// <summary>
        /// The three items use the values 0, 1 and 2, which stand for no deal, deal done and
        /// partial deal.
        /// </summary>
        private DropDownItemsModel AskResponseState()
        {
            DropDownItemsModel drop = new DropDownItemsModel();

            drop.AddItem(0, "未成交", true, true);
            drop.AddItem(1, "已成交", false, true);
            drop.AddItem(2, "部分成交", false, true);
            return drop;
        }

        private IHashObjectList auditBindList()
        {
            // false is passed here for every request. The draft-bill selector instead passes
            // whether the page is in initial-bill mode.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);

        }

        public IHashObjectList GetCurrencies()
        {

            // Lists the currencies that are not deleted, highest CID first. The result is returned
            // from inside the using block, before the context is disposed.
            string sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return dbContext.Select(sql, null, null, null, System.Data.CommandType.Text);
            }
        }

        /// <summary>
        /// Lets the client ask for the URL that opens a bill of the given type. The work is passed
        /// to SelectorUtilsService.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



    }
}
