/*
 * Drill-down page for one line of the loss and overflow summary; it requires login. Initialize
 * copies the start and end dates into the context and gives the page a
 * ReportLossSumSelDetailDataProvider from the ReportLossSumSelDetail namespace. It reuses the
 * summary's export and print permissions. GetLoadUrl lets the page look up the address used to
 * open a bill of a given type.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.ReportLossSumSel
{
    [Galbenia.Web.Script.NeedLogin]
    public class ReportLossSumSelDetail : ReportBaseController<ReportLossSumSelDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            BindData();
            Context["LoseOverFlowSelDetailDataSource"] = new TelriDor.Web.ReportModules.Stocks.ReportLossSumSelDetail.ReportLossSumSelDetailDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_LOSTOVERFLOW_GATHER_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_LOSTOVERFLOW_GATHER_PRINT;
        }

        #region 报表查询基本设置，重载基类方法
        public override ReportPageInfo GetPageInfo()
        {
            // No PageID is set here, unlike on the summary page.
            return new ReportPageInfo()
            {
                PageTitle = "报损报溢汇总查询明细表"
            };
        }
        #endregion
        #region 绑定前台数据
        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            Context["startdate"] = pageParams.startdate;
            Context["enddate"] = pageParams.enddate;
        }
        #endregion

        #region webmethod
        /// <summary>
        /// 获取单据网页地址
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Leaves the mapping from bill type to address entirely to SelectorUtilsService.
            return TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
    }
}
