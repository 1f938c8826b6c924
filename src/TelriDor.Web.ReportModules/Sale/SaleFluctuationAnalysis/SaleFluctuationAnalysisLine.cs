/*
 * Builds the linear product sales fluctuation report page. It fills year and month lists the same
 * way as the tree page. The selected entries come from the incoming Year and Month rather than
 * from the current date. It also stores the print and export permission flags, the profit mask and
 * a SaleFluctuationAnalysisLineDataProvider built from the page parameters.
 */
using System;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Common;


using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SaleFluctuationAnalysis
{
    public class SaleFluctuationAnalysisLine : ReportBaseController<SaleFluctuationAnalysisLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            //年周期
            IHashObjectList yearlist = new HashObjectList();
            IHashObjectList monthlist = new HashObjectList();
            for (int year = DateTime.Now.Year - 50; year <= DateTime.Now.Year + 50; year++)
            {
                HashObject obj = new HashObject();
                obj.Add("text", (year).ToString() + "年");
                obj.Add("value", year);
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
            // Works as an offset from the first listed year. Year equal to the current year gives
            // 50, and one year earlier gives 49. A Year more than 50 away from now, including 0,
            // gives an index outside the list.
            Context["yearselectedindex"] = pageParams.Year - (DateTime.Now.Year - 50);
            Context["monthlist"] = monthlist;
            // Month 3 selects index 2; Month 0 falls back to index 0, the first month.
            Context["monthselectedindex"] = (pageParams.Month == 0 ? 0 : pageParams.Month - 1);
            Context["PrintButton"] = LimitSetting.LIMIT_SALEFLUCTUATIONANALYSIS_PRINT;
            Context["ExportButton"] = LimitSetting.LIMIT_SALEFLUCTUATIONANALYSIS_EXPORT;
            // 绑定数据
            Context["DataSource"] = new SaleFluctuationAnalysisLineDataProvider(pageParams);
            Context["showStype"] = UserConfigSetting.IfSType;
            // Profit columns are masked with "****" unless both cost-price and sale-price
            // permissions are granted.
            Context["ReportSettings_Profit"] = (LimitSetting.LIMIT_CHECKCOSTPRICE && LimitSetting.LIMIT_CHECKSALEPRICE) ? "" : "****";
        }

        /// <summary>
        /// Always returns "LIMIT_SaleFluctuationAnalysisLine_0", independent of the entity passed
        /// in.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = "LIMIT_SaleFluctuationAnalysisLine";
            return string.Format("{0}_{1}", id, 0);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_SaleFluctuationAnalysisLine_SEARCH",
                PageTitle = "商品销售波动分析线性表"
            };
        }
    }

}
