/*
 * Page controller for the payable tree report. Initialize seeds the date range from user
 * configuration, from the month's first day to now. It also places the full currency list, headed
 * by an "all currencies" entry, and an ArApAccountPayableDataProvider that shares the page's
 * parameter object in the context. GetPageInfo supplies the page id and title.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Tree
{
    public class ArApAccountPayableTree : ReportBaseController<ArApAccountPayablePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            
            // These context dates come from UserConfigSetting, not from the page parameters the
            // provider reads.
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["accurrency"] = GetAC_CURRENCY();
            Context["ArApCxListDataSource"] = new ArApAccountPayableDataProvider(base.pageParams);
            Context["reportname"] = "应付查询";
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_PAY_SEARCH",
                PageTitle = "应付查询树形表"
            };
        }
        /// <summary>
        /// 币种数据源
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            using (var dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Selects every currency without a filter, unlike the line page, which restricts
                // the list by Cid.
                var accMoney = (IHashObjectList)dbContext.Select(@"SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                // The cid 0 "all currencies" entry is always inserted at index 0, whatever the
                // query returned.
                accMoney.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return accMoney;
            }
        }


        [WebMethod]
        public void iniservice()
        {

        }
    }
}
