/*
 * Permission checker for the report page. Invoke answers one permission question per enum value,
 * and DataBind exposes the print and export flags to the page as isPrint and isExport.
 */
using Galbenia.Dependency;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stat.StatReport
{
    public class StatReportLimitValidator : ValidatorIsVisit, ILimitValidator, IPageContextWithLimitSettings, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // The cast requires LimitEnum to hold a StatReportPagePowerItem value, such as the
            // SeePage value named in the controller's AuthorityProvider attribute.
            StatReportPagePowerItem enumItem = (StatReportPagePowerItem)data.LimitEnum;
            switch (enumItem)
            {
                case StatReportPagePowerItem.SeePage:
                    return LimitSetting.LIMIT_QP_YYYEARREPORT_SEARCH;

                case StatReportPagePowerItem.Print:
                    return LimitSetting.LIMIT_QP_YYYEARREPORT_PRINT;

                case StatReportPagePowerItem.Export:
                    return LimitSetting.LIMIT_QP_YYYEARREPORT_EXPORT;

                // Any enum value not listed above is allowed without a check.
                default:
                    return true;
            }
        }

        public BinderLimitList DataBind(IPageController controller)
        {
            BinderLimitList bList = new BinderLimitList();
            bList.AddItems("isPrint", LimitSetting.LIMIT_QP_YYYEARREPORT_PRINT);
            bList.AddItems("isExport", LimitSetting.LIMIT_QP_YYYEARREPORT_EXPORT);
            return bList;
        }
    }
}
