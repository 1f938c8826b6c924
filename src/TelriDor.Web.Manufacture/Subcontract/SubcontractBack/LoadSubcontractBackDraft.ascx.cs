/*
 * Drives the page that lists subcontract-back drafts for loading. It follows the bill-loading
 * controller: Initialize sets a date range from the month-processing date to today and SID 2, then
 * passes pageParams to a LoadSubcontractBackDraftDataProvider stored as the pager data source. It
 * also puts an audit-status list into Context. InitializeContext sends the default dates,
 * configuration flags and a currency list with a blank first row to the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Auditing;

using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor;
using Galbenia.Web.Ajax;

using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractBack
{
    public class LoadSubcontractBackDraft : SelectBillBaseController<LoadSubcontractBackDraftPageParam>
    {

        public override void Initialize()
        {
            base.Initialize();
            // The third-party-pay setting is stored under the key "hasbid" on this page.
            Context["hasbid"] = UserConfigSetting.UsedThirdPartyPay;
            //赋值开始结束时间
            this.pageParams.StartDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();
            this.pageParams.SID = 2;
            // Created after StartDate, EndDate and SID are assigned, so the provider's first query
            // uses those values.
            this.Context["PagerDataSource"] = new LoadSubcontractBackDraftDataProvider(this.pageParams);

            //审核类型下拉列表
            this.Context["auditlist"] = this.auditBindList();
        }

        protected override void InitializeContext(Web.Core.Pages.InitializeContextList item)
        {

            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);
            item.AddContext("IsForeignCurrency", UserConfigSetting.IsForeignCurrency, false);
            item.AddContext("Currencies", this.SetMoneyType(), false);

        }

        /// <summary>
        /// Loads currencies not marked deleted, highest CID first, and inserts a row of empty
        /// strings at index 0 so the client's dropdown starts with no currency chosen.
        /// </summary>
        protected IHashObjectList SetMoneyType()
        {
            IHashObjectList ls = new HashObjectList();

            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                ls = ctx.Select(sql);
            }

            //在开头增加一个空的默认选项
            var tat = new Dictionary<string, object> { { "cid", "" }, { "usercode", "" }, { "fullname", "" }, { "Sysrow", "" }, { "basistype", "" }, { "rate", "" } };
            ls.Insert(0, new HashObject(tat));

            return ls;
        }



        /// <summary>
        /// Passes billtype straight to SelectorUtilsService.GetLoadUrl and returns its result.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }
}
