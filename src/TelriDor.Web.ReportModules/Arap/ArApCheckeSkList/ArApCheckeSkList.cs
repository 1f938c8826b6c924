/*
 * Sets up a report page whose Initialize fills Context for the view. It puts in a default range
 * from the MothFirstDay setting to the current date, the currency settings, the print and export
 * limits and the currency list from GetAC_CURRENCY. It also adds an ArApCheckeSkListDataProvider
 * built from pageParams. GetPageInfo supplies the page ID and title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApCheckeSkList
{
    public class ArApCheckeSkList : ReportBaseController<ArApCheckeSkListPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Unlike the other report pages, which take their dates from pageParams, this page
            // starts from configured defaults.
            Context["startDate"] = Config.UserConfigSetting.MothFirstDay;
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["accurrency"] = GetAC_CURRENCY();
            Context["isPrint"] = LimitSetting.LIMIT_BILLCHECKE_ARAP_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_BILLCHECKE_ARAP_EXPORT;
            Context["CheckeSkListDataSource"] = new ArApCheckeSkListDataProvider(this.pageParams);
            Context["DefaultRowCount"] = Settings.DefaultRowCount;
        }

        /// <summary>
        /// Runs one fixed, parameterless query that returns every row of dbo.Ac_Currency as cid,
        /// cfullname (aliased from fullname) and rate. A fresh data context is created for the call
        /// and disposed once Select returns.
        /// </summary>
        private IHashObjectList GetAC_CURRENCY()
        {

            string sql = "SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency";
            using (var dataContext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                return dataContext.Select(sql);
            }
        }

        public override TelriDor.Web.Core.Pages.ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_BTYPEBANKMONEY_SEARCH",
                PageTitle = "制单人收款统计"
            };
        }
    }
}
