/*
 * Controller for the goods allot line report. Initialize runs the base setup, then exposes the
 * page parameters, a line data provider built from them, print/export permissions and two user
 * settings through Context.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using JalviTec.ORM;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using Data = System.Data;
using Config = TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotQueryLine
{
    public class AllotQueryLine : ReportBaseController<AllotQueryLinePageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //报表数据
            Context["data"] = this.pageParams;
            Context["AllotQueryLineDataSource"] = new AllotQueryLineDataProvider(this.pageParams);

            Context["allowPrint"] = LimitSetting.LIMIT_PTYPE_ALLOT_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_PTYPE_ALLOT_EXPORT;
            Context["doubleunit"] = UserConfigSetting.DoubleUnit;
            // Read from the allot in-transit setting and passed to the view as a bool.
            bool IsUseAllotOnPassage = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            Context["IsUseAllotOnPassage"] = IsUseAllotOnPassage;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "商品调拨查询线性表"
            };
        }
    }
}
