/*
 * Detail ledger query page that, after base initialization, sets both startDate and endDate in the
 * context to ApplicationUtil.GetCruDate(), so the default range covers one date.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable
{
    /// <summary>
    /// 明细账查询
    /// </summary>
    public class MxQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = ApplicationUtil.GetCruDate();
            Context["endDate"] = ApplicationUtil.GetCruDate();
        }
    }
}
