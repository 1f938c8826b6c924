/*
 * Sets up the page for the production cost linear report. Initialize runs the base setup first and
 * then fills the page Context with the style-colour flag, three button permission keys, the
 * selectable accounting periods and a data provider built from the current pageParams. The page
 * title and the config id are fixed strings.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System.Data;
using System.Linq;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeCosts.Line
{
    /// <summary>
    /// 生产成本统计线性表主控制器
    /// </summary>
    public class SelfMadeCostsLine : ReportBaseController<SelfMadeCostsLinePageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            //是否显示样式色号
            Context["showStype"] = UserConfigSetting.IfSType;
            //查询button
            Context["SearchButton"] = LimitSetting.LIMIT_SELFMADECOSTLIST_SEARCH;
            //打印button
            Context["PrintButton"] = LimitSetting.LIMIT_SELFMADECOSTLIST_PRINT;
            //导出button
            Context["ExportButton"] = LimitSetting.LIMIT_SELFMADECOSTLIST_EXPORT;
            // Periods are read from the database again on every Initialize, so a newly closed
            // period shows up without a restart.
            Context["Periods"] = GetPeriod();
            Context["costssource"] = new SelfMadeCostsLineDataProvider(pageParams);
        }

        private IHashObjectList GetPeriod()
        {
            // Each call creates its own context from the factory and disposes it once the select
            // returns.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Rows come newest Period first; a row whose MonthNo is '本期' is labelled 本期（Y年P期）,
                // and any other row is labelled Y年P期.
                return dbContext.Select("SELECT Period,CASE WHEN MonthNo='本期' THEN MonthNo+'（'+CAST(FYear AS NVARCHAR)+'年'+CAST(FPeriod AS NVARCHAR)+'期'+'）' ELSE CAST(FYear AS NVARCHAR)+'年'+CAST(FPeriod AS NVARCHAR)+'期' END AS PeriodName FROM dbo.Sys_MonthProc ORDER BY Period DESC");
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageTitle = "生产成本统计线性表" };
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            // The base result is discarded, so the returned id is always
            // LIMIT_SELFMADECOSTLIST_SEARCH_LINE_0 whatever the entity holds.
            var configId = base.InitConfigId(entity);
            configId = "LIMIT_SELFMADECOSTLIST_SEARCH_LINE";
            return $"{configId}_0";
        }
    }
}
