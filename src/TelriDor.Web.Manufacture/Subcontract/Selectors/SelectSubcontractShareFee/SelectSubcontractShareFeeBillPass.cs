/*
 * Controller for the passed share-fee bill selector. It puts the month-processing date and today
 * into Context. It also registers a pass data source built on pageParams and the third-party-pay
 * flag. InitializeContext adds the IfSType setting, and GetLoadUrl passes a bill type through to
 * the selector service.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

using Galbenia.Web.Ajax;

namespace TelriDor.Web.Manufacture.Subcontract.Selectors.SelectSubcontractShareFee
{
    [NeedLogin]
    public class SelectSubcontractShareFeeBillPass : SelectBillBaseController<SelectSubcontractShareFeeBillPassPageParams>
    {
        public override void Initialize()
        {
            // As on the draft page, the dates go into Context and are not written onto pageParams.
            Context["startDate"] = StypeMonthProcSetting.MonthProcDate;
            Context["endDate"] = System.DateTime.Now.FormatCN();
            
            Context["DataSource"] = new SelectSubcontractShareFeeBillPassDataSource(pageParams);
            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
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

    }
}
