/*
 * Report controller for the 往来信息预警 page. Initialize runs the base setup, then stores the print and
 * export permission flags and a warning data provider in the page context. The provider is built
 * from the page parameters.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stat.Intercourse
{
    public class ComeandgounitWarninggspx : ReportBaseController<IntercourseSettingPageParam>
    {
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo {  PageTitle = "往来信息预警" };
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["isPrint"] = LimitSetting.LIMIT_ArApWarinning_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_ArApWarinning_EXPORT;
            Context["DataSource"] = new ComeandgounitWarninggspxDataProvider(pageParams);
        }
    }
}
