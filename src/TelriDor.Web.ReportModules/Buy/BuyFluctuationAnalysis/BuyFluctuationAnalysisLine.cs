/*
 * Builds the search page for the linear-form purchase fluctuation report. Initialize fills the
 * view Context with year and month dropdown data and preselects the year and month held in
 * pageParams. It also sets the print and export permission limits and creates a
 * BuyFluctuationAnalysisLineDataProvider over the same parameters. InitConfigId and GetPageInfo
 * give this page's fixed identifiers and title.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;


namespace TelriDor.Web.ReportModules.Buy.BuyFluctuationAnalysis
{
    public class BuyFluctuationAnalysisLine : ReportBaseController<BuyFluctuationAnalysisLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            //基本参数列表
            IHashObjectList yearList = new HashObjectList();

            IHashObjectList monthList = new HashObjectList();

            // Uses the same 101-year range as the tree page, 50 years on either side of the
            // current year.
            int endYear = DateTime.Now.Year + 50;
            for (var j = DateTime.Now.Year - 50; j <= endYear; j++)
            {
                IHashObject yearInfo = new HashObject();
                yearInfo.Add("text", j + "年");
                yearInfo.Add("value", j);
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
            // Maps the requested year to its position in the list: the current year gives 50 and
            // the year before gives 49.
            Context["yearselectedindex"] = pageParams.Year - (DateTime.Now.Year - 50);
            Context["monthlist"] = monthList;
            // A month of 0 selects the first entry; otherwise months 1 to 12 map to indices 0 to
            // 11.
            Context["monthselectedindex"] = (pageParams.Month == 0 ? 0 : pageParams.Month - 1);

            Context["PrintButton"] = Config.LimitSetting.LIMIT_BUYFLUCTUATIONANALYSIS_PRINT;
            Context["ExportButton"] = Config.LimitSetting.LIMIT_BUYFLUCTUATIONANALYSIS_EXPORT;

            Context["DataSource"] = new BuyFluctuationAnalysisLineDataProvider(this.pageParams);
            Context["showStype"] = Config.UserConfigSetting.IfSType;

        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = "LIMIT_BuyFluctuationAnalysisLine";
            // Ignores entity and always returns "LIMIT_BuyFluctuationAnalysisLine_0".
            return string.Format("{0}_{1}", id, 0);
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageInfo = new ReportPageInfo()
            {
                PageID = "LIMIT_BuyFluctuationAnalysisLine_SEARCH",
                PageTitle = "商品采购波动分析线性表"
            };
            return pageInfo;
        }

    }
}
