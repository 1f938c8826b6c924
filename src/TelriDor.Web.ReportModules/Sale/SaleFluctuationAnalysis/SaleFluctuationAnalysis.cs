/*
 * Builds the tree-form product sales fluctuation report page. Initialize lists years from 50
 * before to 50 after the current year and months 1–12. It preselects the current year and stores
 * the permission flags for the query, print and export buttons. It also attaches a
 * SaleFluctuationAnalysisDataProvider built from the page parameters. InitConfigId and GetPageInfo
 * return fixed identifiers.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

using TelriDor.Web.ReportModules.Common;


using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SaleFluctuationAnalysis
{
    public class SaleFluctuationAnalysis : ReportBaseController<SaleFluctuationAnalysisPageParams>
    {

        public override void Initialize()
        {
            base.Initialize();
            //年周期
            IHashObjectList yearlist = new HashObjectList();
            IHashObjectList monthlist = new HashObjectList();
            int yearselectedindex = 0;
            // Gives 101 entries, so the list always runs from index 0 (current year − 50) to 100
            // (current year + 50).
            for (int year = DateTime.Now.Year - 50; year <= DateTime.Now.Year + 50; year++)
            {
                HashObject obj = new HashObject();
                obj.Add("text", (year).ToString() + "年");
                obj.Add("value", year);
                if (year == DateTime.Now.Year)
                {
                    // This always evaluates to 50, since the current year sits 50 entries after
                    // the first. For example, 2030 − (2030 − 50) = 50.
                    yearselectedindex = (year - (DateTime.Now.Year - 50));
                }
                yearlist.Add(obj);
            }
            for (int month = 1; month <= 12; month++)
            {
                HashObject obj = new HashObject();
                obj.Add("text", (month).ToString() + "月");
                obj.Add("value", month);
                monthlist.Add(obj);
            }


            Context["yearlist"] = yearlist;
            Context["yearselectedindex"] = yearselectedindex;
            Context["monthlist"] = monthlist;
            Context["SearchButton"] = LimitSetting.LIMIT_SALEFLUCTUATIONANALYSIS_QUERY;
            Context["PrintButton"] = LimitSetting.LIMIT_SALEFLUCTUATIONANALYSIS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SALEFLUCTUATIONANALYSIS_EXPORT;
            Context["showStype"] = UserConfigSetting.IfSType;
            // 绑定数据
            Context["DataSource"] = new SaleFluctuationAnalysisDataProvider(pageParams);
            // Profit values are shown only when the user may see both cost and sale prices;
            // otherwise the page gets the mask "****".
            Context["ReportSettings_Profit"] = (LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE) ? "" : "****";
        }
        /// <summary>
        /// Always returns "LIMIT_SaleFluctuationAnalysis_0"; the entity argument is not read.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = "LIMIT_SaleFluctuationAnalysis";
            return string.Format("{0}_{1}", id, 0);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SaleFluctuationAnalysis_SEARCH",
                PageTitle = "商品销售波动分析树形表"
            };
        }
    }
}
