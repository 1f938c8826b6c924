/*
 * Page parameters carrying Bid, BFullName and an IsBillOpen flag alongside the inherited ones.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.CustomerProfile
{
    public class CustomerProfileManageParams : PageBaseParams
    {
        public int Bid { get; set; }

        public string BFullName { get; set; }

        public bool IsBillOpen { get; set; }
    }
}
