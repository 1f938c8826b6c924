/*
 * Sets up the allot receive details page. Initialize registers a details data provider built from
 * the page parameters, and the double-unit setting that the page reads from Context.
 */
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Stocks.AllotReceive;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Stocks.AllotReceive
{
    public class AllotReceiveDetails : ParamsPagerController<AllotReceiveDetailsPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Base initialization runs first, and this provider is then built from the pageParams
            // at that point.
            Context["AllotReceiveDetailsDataSource"] = new AllotReceiveDetailsDataProvider(pageParams);
            //是否启用双单位
            Context["doubleunit"] = UserConfigSetting.DoubleUnit;
        }
    }
}
