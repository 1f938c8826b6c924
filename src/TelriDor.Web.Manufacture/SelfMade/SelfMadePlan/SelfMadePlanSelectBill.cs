/*
 * Controller for the dialog that lists self-made plan bills for selection. Initialize sets the
 * page's date range from the month-processing date to today before handing pageParams to the data
 * provider. InitializeContext sends those dates, the bill type and two user settings to the
 * client, and GetLoadUrl returns the load address for a chosen bill type.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Common;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadePlan
{
    public class SelfMadePlanSelectBill : SelectBillBaseController<SelfMadePlanSelectPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            string s = StypeMonthProcSetting.MonthProcDate;
            // The dates are set before the data provider is created below, and the same pageParams
            // instance is passed to it.
            this.pageParams.StartDate = s;

            this.pageParams.EndDate = DateTime.Now.FormatCN();

            this.Context["FillSelectDraftBillDs"] = new SelfMadePlanSelectBillDataProvider(pageParams);
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // The bill type is sent to the client as text.
            var to = this.pageParams.BillType.ToString();
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate, false);
            item.AddContext("endDate", DateTime.Now.FormatCN(), false);
            item.AddContext("billtype", to, false);
            item.AddContext("IfSType", UserConfigSetting.IfSType, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);

        }


        /// <summary>
        /// 获取Loadurl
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
