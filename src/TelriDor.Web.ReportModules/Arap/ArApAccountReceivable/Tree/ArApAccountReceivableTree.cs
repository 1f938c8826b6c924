/*
 * Prepares the tree-style receivable page, reusing ArApAccountReceivablePageParam and
 * ArApAccountReceivableDataProvider. Initialize puts into the context the default date range from
 * UserConfigSetting, the full currency list, the data provider and the report name. GetPageInfo
 * gives the page ID and title.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;


namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Tree
{
    /// <summary>
    /// 应收账款查询——树形
    /// </summary>
    public class ArApAccountReceivableTree : ReportBaseController<ArApAccountReceivablePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["accurrency"] = GetAC_CURRENCY();
            // The provider holds this page's own pageParams object, so it queries with the filters
            // bound to this page.
            Context["ArApCxListDataSource"] = new ArApAccountReceivableDataProvider(pageParams);
            Context["reportname"] = "应收查询";
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_GATHERING_SEARCH",
                PageTitle = "应收查询树形表"
            };
        }

        /// <summary>
        /// Unlike the line-style page, this reads every Ac_Currency row with no filter and always
        /// puts the cid 0 all-currencies entry first.
        /// </summary>
        private Galbenia.Web.Script.IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var accurrency = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");
                accurrency.Insert(0, new HashObject { { "cid", 0 }, { "cfullname", "所有币种" } });
                return accurrency;
            }
        }

        [WebMethod]
        public void iniservice()
        {

        }
    }
}
