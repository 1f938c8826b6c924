/*
 * Sets up the selector page for self-made material bills. Initialize overwrites the page's start
 * and end dates with the month-processing date and today, then hands the same pageParams object to
 * the data provider. InitializeContext sends the client those dates, the bill type, labels chosen
 * by bill type and the audit status list.
 */
using System;
using System.Web;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using Galbenia.Web;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.SelfMade.Selectors.SelectSelfMadeMaterial
{
    public class SelectSelfMadeMaterialBill : SelectBillBaseController<SelectSelfMadeMaterialBillPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The dates are overwritten here before the provider is built, so any incoming start
            // or end date is discarded on first load.
            var minstartDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = minstartDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            Context["DataSource"] = new SelectSelfMadeMaterialBillDataProvider(this.pageParams);
          
            // The key includes the bill type, so bill type 703 gives
            // "SelectSelfMadeMaterialBill703".
            Context["SelectSelfMadeMaterialBill"] = "SelectSelfMadeMaterialBill"+pageParams.BillType;
        }
        protected override void InitializeContext(InitializeContextList item)
        {
            string billtype = this.pageParams.BillType.ToString();
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", billtype, false);
            // The check compares text. Only bill type 703 gets the requisition (领料) and outbound
            // (出) labels; every other value, including 0, gets the return (退料) and inbound (入)
            // labels.
            if (billtype == "703")
            {
                item.AddContext("type", "领料", false);
                item.AddContext("inorout", "出", false);
            }
            else
            {
                item.AddContext("type", "退料", false);
                item.AddContext("inorout", "入", false);
            }
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
            // The audit status list comes from the shared draft-bill helper, called with false.
            item.AddContext("auditlist", auditBindList(), false);
        }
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
