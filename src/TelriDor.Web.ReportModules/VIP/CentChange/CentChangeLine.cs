/*
 * Prepares the CentChange line report page: after base setup it stores a
 * CentChangeLineDataProvider built from pageParams, plus the export and print settings, in
 * Context, and GetPageInfo gives a fixed title.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.VIP.CentChange
{
    /// <summary>
    /// 积分兑换线性表
    /// </summary>
    [NeedLogin]
    public class CentChangeLine : ReportBaseController<CentChangeLinePageParam>
    {

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "积分兑换线性表"
            };
        }


        public override void Initialize()
        {
            base.Initialize();
            this.Context["CentChangeLine"] = new CentChangeLineDataProvider(this.pageParams);
            this.Context["isExport"] = LimitSetting.LIMIT_JFDHCX_EXPORT;
            this.Context["isPrint"] = LimitSetting.LIMIT_JFDHCX_PRINT;
        }
    }
}
