/*
 * Controller for the receive selector page. Its setup matches the fee controller: base setup
 * first, then dates from the month-processing date to today on pageParams. The difference is that
 * it registers two data sources, an index list and a detail list, on the one shared params object.
 * It also publishes the free-item and third-party-pay flags. InitializeContext and GetLoadUrl
 * match the fee controller.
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
    public class IntroduceSubcontractReceive : SelectBillBaseController<IntroduceSubcontractReceivePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            string startDate = StypeMonthProcSetting.MonthProcDate;
            this.pageParams.StartDate = startDate;
            this.pageParams.EndDate = DateTime.Now.FormatCN();

            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            // The index and detail sources share this pageParams instance; the index source
            // filters by the dates set above, and the detail source reads BillNumberId instead.
            this.Context["IndexDataSource"] = new IntroduceSubcontractReceiveIndexDataSource(pageParams);
            this.Context["DetailDataSource"] = new IntroduceSubcontractReceiveDetailDataSource(pageParams);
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
