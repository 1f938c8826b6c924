/*
 * Sets up the cash and bank daily report page. Initialize builds a client filter object with
 * format 1 and a date range from the first of the current month to today. It exposes version and
 * configuration flags and builds a CashBankDayBaseDataProvider from pageParams as the framework
 * left them, since no field is changed here. It also chooses the partner-unit label and permission
 * keys. GetLoadUrl, callable from the client, maps a bill type to the URL of its edit page through
 * SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using System;
using TelriDor.Web.Config;
using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI.Tools;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    public class CashBankDayBase : ReportBaseController<CashBankDayBaseParam>
    {
        public override void Initialize()
        {

            base.Initialize();
            HashObject obj = new HashObject();
            obj["format"] = 1;
            // Both ends of the range come from this single DateTime.Now reading. For example, on
            // the 17th the range runs from the 1st to the 17th, written as yyyy-MM-dd strings.
            DateTime now = DateTime.Now;

            DateTime BeginDate = new DateTime(now.Year, now.Month, 1);
            DateTime endDate = now;

            obj["startDate"] = BeginDate.ToString("yyyy-MM-dd");
            obj["endDate"] = endDate.ToString("yyyy-MM-dd");

            this.Context["obj"] = obj;
            //至此原框架代码全部执行完，其他均是该页面的个人制定代码。
            this.Context["isstype"] = VersionInfo.IsS9Version();
            this.Context["combinAtionProduct"] = UserConfigSetting.CombinAtionProduct;
            this.Context["useTransport"] = UserConfigSetting.UseTransport;

            // pageParams is not touched on this page, so the provider's first query uses whatever
            // the base initialization set.
            this.Context["DataSource"] = new CashBankDayBaseDataProvider(pageParams);
            this.Context["totalMoneyVisible"] = true;
            this.Context["atypeVisible"] = false;
            this.Context["productName"] = VersionInfo.ProductTag.ToString();


            //往来单位还是 结算单位
            this.Context["btypename"] = UserConfigSetting.UsedThirdPartyPay ? "结算单位" : "往来单位";

            // Print and export rights use the daily-report permission entries, not the cash and
            // bank search ones.
            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_EXPORT;
        }

        /// <summary>
        /// 获取查询类型，以确定跳转到不同的编辑页面
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The helper's BillLoadUrl is returned unchanged to the client script.
            var rtn = SelectorUtilsService.GetLoadUrl(billtype);
            return rtn;
        }

        public override ReportPageInfo GetPageInfo()
        {
            var info = new ReportPageInfo
            {
                PageID = "LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT",
                PageTitle = "现金银行日报表查询"
            };
            return info;
        }
    }

}
