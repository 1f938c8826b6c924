/*
 * Sets up an employee detail report page. Initialize fills Context with default dates, the
 * foreign-currency flag, a bill-type list from BillTypesHelper, print and export permission flags
 * and the efullname from pageParams. It then creates an ArApEmpHkListDetailDataProvider from
 * pageParams. GetLoadUrl is exposed as a web method that passes a bill type number to
 * SelectorUtilsService.GetLoadUrl and returns its result.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Detail
{
    public class ArApEmpHkListDetail : ReportBaseController<ArApEmpHkListDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.CruDate;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["billTypes"] = BillTypesHelper.GetBillTypeList();
            Context["isPrint"] = LimitSetting.LIMIT_BANKMONEY_PRINT;
            Context["efullname"] = pageParams.efullname;
            Context["isExport"] = LimitSetting.LIMIT_BANKMONEY_EXPORT;
            Context["EmpHkFxDetailDataSource"] = new ArApEmpHkListDetailDataProvider(pageParams);
            // Chooses one of two label texts for the page depending on whether UsedThirdPartyPay
            // is on.
            if (UserConfigSetting.UsedThirdPartyPay)
            {
                Context["brains"] = "结算";
            }
            else
            {
                Context["brains"] = "往来";
            }
        }
        [WebMethod()]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "职员回款明细表"
            };
        }
    }
}
