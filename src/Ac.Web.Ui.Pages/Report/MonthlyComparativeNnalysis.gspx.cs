/*
 * Monthly comparison page for a single account. Initialize requires a positive Aid in the page
 * parameters and sets the accounting period info. It then publishes an AccountInfo label and the
 * print and export flags to the client context. GetMonthData serves the monthly figures through
 * the resolved service, replacing a zero Sid with the logged-in ledger's Sid.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using System.Linq;
using Ac.Core;
using Ac.Model;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.System.Print;
using Ac.IBusiness.Report.Ledger;
using Models;
using System.Text.RegularExpressions;
using Ac.Web.Core;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Report
{
    public class MonthlyComparativeNnalysis : Page<MonthlyComparativeNnalysisQueryParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            #region 初始化科目信息

            // Runs before SetAccountInfo, whose database lookup is keyed on Aid.
            CustomError.Check(this.pageParams.Aid <= 0, "没有科目信息");
            Context.SetAcPeriodInfo();
            SetAccountInfo();


            #endregion

            //打印权限
            Context["Limit_Report_MonthlyComparativeNnalysis_Print"] = UserPermission.Limit_Report_MonthlyComparativeNnalysis_Print;

            //导出权限
            Context["Limit_Report_MonthlyComparativeNnalysis_Export"] = UserPermission.Limit_Report_MonthlyComparativeNnalysis_Export;

        }

        private void SetAccountInfo()
        {
            // A blank or non-numeric UserCode is not used for the label; the code and full name
            // are read from the account table by Aid instead. For example, UserCode "10a" triggers
            // the lookup, while UserCode "1001" with FullName "Cash" yields "1001 Cash" directly.
            if (this.pageParams.UserCode.IsNullOrWhiteSpace() || !Regex.IsMatch(pageParams.UserCode, "^[\\d]+$"))
            {
                var accountInfo = DbManger.Queryable<Ac_Bas_Account_Db>().Where(p => p.Id == this.pageParams.Aid).Select(p => new { p.UserCode, p.FullName })
                .First();

                string accountStr = $"{accountInfo.UserCode} {accountInfo.FullName}";

                Context["AccountInfo"] = accountStr;
            }
            else
            {
                string accountStr = $"{this.pageParams.UserCode} {this.pageParams.FullName}";

                Context["AccountInfo"] = accountStr;
            }
        }

        [WebMethod]

        public ObjResult<MonthlyComparativeNnalysisDto> GetMonthData(MonthlyComparativeNnalysisQueryParams par)
        {
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;

            return IocManager.Resolve<IMonthlyComparativeNnalysisService>().GetList(par);
        }
    }
}
