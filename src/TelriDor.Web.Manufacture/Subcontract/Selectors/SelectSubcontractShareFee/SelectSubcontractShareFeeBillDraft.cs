/*
 * Controller for the draft share-fee bill selector. It writes the month-processing date and today
 * straight into Context as startDate and endDate, not into pageParams. It then registers a draft
 * data source, the third-party-pay flag and an audit-status list. InitializeContext adds only the
 * IfSType setting. GetLoadUrl passes a bill type through to the shared selector service.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [NeedLogin]
    public class SelectSubcontractShareFeeBillDraft : SelectBillBaseController<SelectSubcontractShareFeeBillDraftPageParams>
    {
        public override void Initialize()
        {
            // Unlike the introduce controllers, the dates go into Context only, so the data source
            // keeps whatever dates pageParams already holds.
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = System.DateTime.Now.FormatCN();
            Context["DataSource"] = new SelectSubcontractShareFeeBillDraftDataSource(pageParams);
            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            // auditBindList is built here, so the list reaches the page during Initialize.
            Context["auditlist"] = auditBindList();
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("IfSType", UserConfigSetting.IfSType);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billType)
        {
            return SelectorUtilsService.GetLoadUrl(billType);
        }

        /// <summary>
        /// Builds the audit-status list from the draft-bill helper, calling it with false.
        /// </summary>
        private IHashObjectList auditBindList()
        {
            return AuditStatusOfDraftBillHelper.BindAuditStatus(false);
        }
    }
}
