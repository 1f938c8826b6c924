/*
 * Opens a selector listing request bills. The date window runs from the month-processing date to
 * today, and the client context gets the audit-status options and the list title.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class SelectBuyRequestBill : SelectBillBaseController<SelectRequestBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            string startDate = GetStartDate();
            // Dates are set after base.Initialize and before the data provider is constructed, so
            // the provider receives them.
            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();
            Context["FillSelectDraftBillDs"] = new SelectRequestBillDataProvider(pageParams);
        }

        private string GetStartDate()
        {
            // The page parameters and the client's startDate both come from here, so they always
            // match.
            return StypeMonthProcSetting.MonthProcDate;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("userstype", UserConfigSetting.IfSType);
            item.AddContext("auditlist", auditBindList());
            item.AddContext("title", "请购单列表");
            item.AddContext("IfSType", UserConfigSetting.IfSType);
            item.AddContext("startDate", GetStartDate());
            item.AddContext("endDate", DateTime.Now.FormatCN());
        }

        private string GetStartDate(int isInit)
        {
            if (isInit == 1)
            {
                return ApplicationUtil.GetIniBillDate();
            }
            else
            {
                return string.Empty;
            }
        }

        private IHashObjectList auditBindList()
        {
            // The audit-status options are built with false passed to BindAuditStatus.
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }

        /// <summary>
        /// 获取加载url
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
