/*
 * Sets up the workshop material stock distribution report page by putting a data provider built
 * from the page parameters into the page context, along with print and export permission flags.
 */
using Galbenia.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.WorkShopMaterial.Distribute
{
    /// <summary>
    /// 自制件车间物料库存分布表
    /// </summary>
    
    public class WorkShopMaterialDistribute : ReportBaseController<WorkShopMaterialDistributePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context["StockDistributeDataSource"] = new WorkShopMaterialDistributeDataProvider(pageParams);

            Context["isPrint"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_PRINT;
            Context["isExport"] = Config.LimitSetting.LIMIT_WORKSHOPMATERIALLIST_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Returns a page info with no page ID or title set.
            return new ReportPageInfo();
        }
    }
}
