/*
 * Sets up the SalePreferStat detail page. Initialize places into Context a
 * SalePreferStatDetailDataProvider built from pageParams, the two dates, a title chosen by
 * StatType and two limit settings for the view. GetPageInfo picks the page title with the same
 * StatType switch. GetLoadUrl lets the page ask the server for a bill's load URL by bill type.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules.Common.Dtos;
using System.Web;

namespace TelriDor.Web.ReportModules.Sale.SalePreferStatDetail
{
    /// <summary>
    /// 内容摘要：销售抹零统计详细
    /// </summary>
    public class SalePreferStatDetail : ReportBaseController<SalePreferStatDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["SalePreferStatDetailDataSource"] = new SalePreferStatDetailDataProvider(pageParams);
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            // StatType values "0" to "3" each choose a title; any other value, including null,
            // falls back to the same title as "3".
            switch (pageParams.StatType)
            {
                case "0":
                    Context["strReportName"] = "部门销售抹零统计查询明细";
                    break;
                case "1":
                    Context["strReportName"] = "分支机构销售抹零统计查询明细";
                    break;
                case "2":
                    Context["strReportName"] = "职员销售抹零统计查询明细";
                    break;
                case "3":
                    Context["strReportName"] = "往来单位销售抹零统计查询明细";
                    break;
                default:
                    Context["strReportName"] = "往来单位销售抹零统计查询明细";
                    break;
            }

            // Both print and export limit values are copied from LimitSetting so the view can read
            // them from Context.
            Context["LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT"] = TelriDor.Web.Config.LimitSetting.LIMIT_SALE_PREFERENCEMONEY_SUM_PRINT;
            Context["LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT"] = TelriDor.Web.Config.LimitSetting.LIMIT_SALE_PREFERENCEMONEY_SUM_EXPORT;

        }


        public override ReportPageInfo GetPageInfo()
        {
            string strTitle = "";
            // Repeats the title switch in Initialize; change both together so the page title and
            // the report name stay the same.
            switch (pageParams.StatType)
            {
                case "0":
                    strTitle = "部门销售抹零统计查询明细";
                    break;
                case "1":
                    strTitle = "分支机构销售抹零统计查询明细";
                    break;
                case "2":
                    strTitle = "职员销售抹零统计查询明细";
                    break;
                case "3":
                    strTitle = "往来单位销售抹零统计查询明细";
                    break;
                default:
                    strTitle = "往来单位销售抹零统计查询明细";
                    break;
            }
            return new ReportPageInfo()
            {
                PageTitle = strTitle
            };
        }

        #region === 窗口调用函数 ===

        /// <summary>
        /// Callable from the page script; the lookup is delegated to
        /// SelectorUtilsService.GetLoadUrl with the bill type passed unchanged.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        #endregion


    }
}
