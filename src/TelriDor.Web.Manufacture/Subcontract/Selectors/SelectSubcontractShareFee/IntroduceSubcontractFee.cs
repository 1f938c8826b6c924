/*
 * Controller for a login-protected bill-selection page. Initialize runs the base setup, then
 * presets the date range on pageParams to run from the month-processing date to today. It then
 * publishes a data source built on that same params object, plus a third-party-pay flag.
 * InitializeContext pushes the same date pair under its own keys. GetLoadUrl passes a bill type
 * through to the shared selector service.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [NeedLogin]
    public class IntroduceSubcontractFee : SelectBillBaseController<IntroduceSubcontractFeePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The dates are written after base.Initialize, so any value the base leaves in these
            // fields is replaced.
            string startDate = StypeMonthProcSetting.MonthProcDate;
            pageParams.StartDate = startDate;
            pageParams.EndDate = DateTime.Now.FormatCN();

            // The data source holds this same pageParams instance, so it queries with the dates
            // set just above.
            this.Context["DataSource"] = new IntroduceSubcontractFeeDataSource(pageParams);
            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billType)
        {
            return SelectorUtilsService.GetLoadUrl(billType);
        }
    }
}
