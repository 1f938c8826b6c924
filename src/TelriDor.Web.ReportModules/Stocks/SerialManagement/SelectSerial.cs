/*
 * A page whose setup only runs the base page initialization and adds nothing of its own.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement
{
    public class SelectSerial : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

    }
}
