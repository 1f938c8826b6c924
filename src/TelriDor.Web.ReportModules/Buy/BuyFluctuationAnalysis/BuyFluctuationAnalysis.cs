/*
 * Builds the search page for the tree-form purchase fluctuation report. Initialize fills the view
 * Context with year and month dropdown data, the permission limits for the search, print and
 * export buttons, and a BuyFluctuationAnalysisDataProvider that runs the actual query.
 * InitConfigId and GetPageInfo supply the fixed identifiers and title the base controller uses for
 * this page.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;


namespace TelriDor.Web.ReportModules.Buy.BuyFluctuationAnalysis
{
    public class BuyFluctuationAnalysis : ReportBaseController<BuyFluctuationAnalysisPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            //基本参数列表
            IHashObjectList yearList = new HashObjectList();

            IHashObjectList monthList = new HashObjectList();
            int yearselectindex = 0;
            // The year list covers 50 years on either side of the current year, 101 entries in
            // all.
            int endYear = DateTime.Now.Year + 50;
            for (var j = DateTime.Now.Year - 50; j <= endYear; j++)
            {
                IHashObject yearInfo = new HashObject();
                yearInfo.Add("text", j + "年");
                yearInfo.Add("value", j);
                if (j == DateTime.Now.Year)
                {
                    // The current year's position in the list is always 50, because the list
                    // starts 50 years earlier: current year minus (current year − 50) = 50.
                    yearselectindex = j - (DateTime.Now.Year - 50);

                }
                yearList.Add(yearInfo);
            }
            for (var j = 1; j <= 12; j++)
            {
                IHashObject monthInfo = new HashObject();
                monthInfo.Add("text", j + "月");
                monthInfo.Add("value", j);
                monthList.Add(monthInfo);
            }
            Context["yearlist"] = yearList;
            Context["yearselectedindex"] = yearselectindex;
            Context["monthlist"] = monthList;

            Context["SearchButton"] = Config.LimitSetting.LIMIT_BUYFLUCTUATIONANALYSIS_QUERY;
            Context["PrintButton"] = Config.LimitSetting.LIMIT_BUYFLUCTUATIONANALYSIS_PRINT;
            Context["ExportButton"] = Config.LimitSetting.LIMIT_BUYFLUCTUATIONANALYSIS_EXPORT;

            // The provider gets the same pageParams object, so the filters bound to the page are
            // the ones its Query sends.
            Context["DataSource"] = new BuyFluctuationAnalysisDataProvider(this.pageParams);
            Context["showStype"] = Config.UserConfigSetting.IfSType;
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = "LIMIT_BuyFluctuationAnalysis";
            // The entity argument is not used, and the result is always
            // "LIMIT_BuyFluctuationAnalysis_0".
            return string.Format("{0}_{1}", id, 0);
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageInfo = new ReportPageInfo()
            {
                PageID = "LIMIT_BuyFluctuationAnalysis_SEARCH",
                PageTitle = "商品采购波动分析树形表"
            };
            return pageInfo;
        }

    }
}
