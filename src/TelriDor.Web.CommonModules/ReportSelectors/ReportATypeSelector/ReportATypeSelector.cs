/*
 * Prepares the account-type selector page. It derives PreType from BillType, then places the data
 * provider and the display flags into Context for the view.
 */
using System;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportATypeSelector
{
    public class ReportATypeSelector : ParamsPagerController<ReportATypeSelecotrPageParam>
    {
        /// <summary>
        /// 创建时初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Bill types are matched by membership in comma-wrapped lists; wrapping both the list
            // and the value in commas keeps 4 from matching inside 45. A type in neither list
            // leaves PreType empty, and the pay list is checked second, so it would win if a type
            // were in both.
            string BankBillType = ",11,12,45,46,160,141,167,168,172,4,93,85,148,149,195,305,196,181,213,215,";
            string PayBillType = ",34,6,161,145,170,66,128,129,130,131,36,84,150,151,212,";
            string BillType = pageParams.BillType.ToString();
            pageParams.PreType = "";
            if (BankBillType.Contains("," + BillType + ","))
            {
                pageParams.PreType = "ar";
            }
            if (PayBillType.Contains("," + BillType + ","))
            {
                pageParams.PreType = "ap";
            }
            Context["PagerDataSource"] = new ReportATypeSelectorDataProvider(pageParams);
            Context["PagerNumericButtonCount"] = 5;
            Context["ShowBalance"] = (pageParams.IsGridColumn && LimitSetting.LIMIT_GATHERING_PAY_BALANCE);
            Context["IfMult"] = pageParams.IfMult;
            Context["Title"] = pageParams.IsGridColumn ? "科目选择" : "项目选择";
            Context["titlename"] = pageParams.Title.ToValueOfDefault("账户选择");
        }

        public string GetQueyType(BillType billtype)
        {
            return "bank";
        }
    }
}
