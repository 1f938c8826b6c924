/*
 * Prepares a selector for draft price adjustment bills. Initialize picks the start date with
 * GetStartDate and writes it, with today's date, onto the page params. It builds the draft data
 * provider from them and fills the context with dates, bill type, title, audit status choices and
 * a currency list. When IsIni is 1, both the start date and the audit status list follow the
 * initial bill setting.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// 价格草稿选择
    /// </summary>
    public class SelectAdPriceDraftBill : SelectBillBaseController<SelectAdPriceDraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            string strBillType = base.pageParams.BillType.ToString();
            string Starttime = GetStartDate();

            base.pageParams.StartDate = Starttime;
            base.pageParams.EndDate = DateTimeExtensions.FormatCN(DateTime.Now);
            Context["FillSelectDraftBillDs"] = new TelriDor.Web.CommonModules.Selectors.DataProviders.SelectAdPriceDraftBillDataProvider(base.pageParams);
            Context["startDate"] = Starttime;
            // The context end date comes from ApplicationUtil.GetCruDate, while the page params
            // get today's date formatted by FormatCN.
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["billtype"] = strBillType;
            Context["title"] = "草稿列表";
            Context["auditlist"] = auditBindList();
            Context["Currencies"] = SetMoneyType(); //设置币别
            // The bill type text is appended to a fixed prefix, giving each bill type its own key.
            Context["SelectAdPriceDraft"] = "SelectAdPriceDraft" + strBillType;
        }

        /// <summary>
        /// 获取起始日
        /// </summary>
        /// <returns>起始日期</returns>
        private string GetStartDate()
        {
            // Only an IsIni of exactly 1 selects the initial bill date; any other value uses the
            // month process date.
            if (base.pageParams.IsIni == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return StypeMonthProcSetting.MonthProcDate;
            }
        }

        private IHashObjectList auditBindList()
        {
            // The flag passed to the helper is true only when IsIni is 1.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(this.pageParams.IsIni == 1);
        }

        /// <summary>
        /// 设置下拉币别
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList currency = new HashObjectList();
            // Only currencies not marked deleted are read, highest cid first.
            string sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                currency = ctx.Select(sql);
            }
            var temp = new Dictionary<string, object>();
            temp.Add("cid", "");
            temp.Add("usercode", "");
            temp.Add("fullname", "");
            temp.Add("Sysrow", "");
            temp.Add("basistype", "");
            temp.Add("rate", "");
            // A row with every field set to an empty string goes in at index 0, so the list starts
            // with a blank choice ahead of the real currencies.
            currency.Insert(0, new HashObject(temp));
            return currency;
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // Adds the SID display setting under the key "userstype".
            item.AddContext("userstype", UserConfigSetting.IfSType);
        }

    }
}
