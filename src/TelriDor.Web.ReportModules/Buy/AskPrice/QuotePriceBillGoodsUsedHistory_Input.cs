/*
 * Initializes an input page by putting today's date in the view context as both start and end
 * date, along with a request bill number id of 1 and a request bill id of 0.
 */
using System.Data.SqlClient;
using System.Web;
using TelriDor;
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Versions;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Buy.AskPrice
{
    public class QuotePriceBillGoodsUsedHistory_Input : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startDate"] = ApplicationUtil.GetCruDate();
            Context["endDate"] = ApplicationUtil.GetCruDate();
            Context["requestbillnumberid"] = 1;
            Context["requestbillid"] = 0;
        }
    }
}
