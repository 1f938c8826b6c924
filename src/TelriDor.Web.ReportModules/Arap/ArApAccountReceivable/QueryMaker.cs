/*
 * Page for the multi-condition receivable query; Initialize adds nothing beyond the base page
 * initialization.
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
    /// 应收账款查询——多元查询
    /// </summary>
    public class QueryMaker : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
