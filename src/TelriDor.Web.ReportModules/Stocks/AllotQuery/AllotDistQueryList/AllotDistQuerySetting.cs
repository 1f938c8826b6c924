/*
 * A page class whose Initialize only runs the base Page initialization and adds nothing of its
 * own.
 */
#region

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.ReportModules.Common.ExpandColumn;
using TelriDor.Web.Core.Pages;

#endregion

namespace TelriDor.Web.ReportModules.Stocks.AllotQuery.AllotDistQueryList
{
    public class AllotDistQuerySetting : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
