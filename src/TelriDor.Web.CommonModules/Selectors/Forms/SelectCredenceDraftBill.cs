/*
 * Sets up a selector for voucher drafts. It follows the same flow as the audited-voucher selector.
 * Initialize sets the date range through GetStartDate, creates the draft data provider and fills
 * in the title, the store-type flag, the currencies and a template key built from the bill type.
 * InitializeContext adds the same filter defaults together with an audit-state list that depends
 * on initial-bill mode.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectCredenceDraftBill : SelectBillBaseController<SelectCredenceDraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            var strBillType = this.pageParams.BillType.ToString();

            // The date is read once and stored in pageParams. InitializeContext calls GetStartDate
            // again, and the IsIni rule keeps both values the same.
            var strStartDate = GetStartDate();

            this.pageParams.StartDate = strStartDate;

            this.pageParams.EndDate = DateTime.Now.FormatCN();

            this.Context["FillSelectDraftBillDs"] = new SelectCredenceDraftBillDataProvider(this.pageParams);
            this.Context["title"] = "草稿列表";
            this.Context["userstype"] = UserConfigSetting.IfSType;
            // SetMoneyType runs its query on every call. Currencies here and moneytype in
            // InitializeContext come from separate queries.
            this.Context["Currencies"] = SetMoneyType();
            // The template key is the class name followed by the bill type number, for example
            // "SelectCredenceDraftBill11" for bill type 11.
            this.Context["SelectCredenceDraftBill"] = "SelectCredenceDraftBill" + strBillType;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("moneytype", SetMoneyType(), false);
            item.AddContext("auditlist", auditBindList(), false);
            item.AddContext("startDate", GetStartDate(), false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", this.pageParams.BillType, false);
            item.AddContext("showStype", UserConfigSetting.IfSType, false);
        }

        /// <summary>
        /// An IsIni value of exactly 1 selects the initial-bill date. Any other value uses the
        /// month-processing date.
        /// </summary>
        private string GetStartDate()
        {
            if (this.pageParams.IsIni != 1)
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
            else
            {
                return ApplicationUtil.GetIniBillDate();
            }
        }

        /// <summary>
        /// The audit-state choices depend on whether the page is in initial-bill mode, passed as
        /// IsIni == 1. The ask/response selector always passes false.
        /// </summary>
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(this.pageParams.IsIni == 1);
        }

        /// <summary>
        /// Returns the undeleted currencies, highest CID first, with an extra row at index 0.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList list = new HashObjectList();

            string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                list = dbContext.Select(strSql, null, null, null, System.Data.CommandType.Text);
            }
            Dictionary<string, object> _dic = new Dictionary<string, object>();
            // The blank row has the same six keys as the query columns, all set to empty strings.
            // This gives the currency drop-down an empty first choice shaped like a real row.
            _dic.Add("cid", "");
            _dic.Add("usercode", "");
            _dic.Add("fullname", "");
            _dic.Add("Sysrow", "");
            _dic.Add("basistype", "");
            _dic.Add("rate", "");
            list.Insert(0, new HashObject(_dic));
            return list;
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
