using TelriDor.Web.CoreModules.Core.Bill;
using TelriDor.Web.CoreModules.Core.Bill.ViewModels;
using TelriDor.Web.Models.VwModels;
using TelriDor.Web.Models.VwModels.Receive;

namespace TelriDor.Web.CoreModules.Application
{
    public interface IBillBaseAppService
    {
        /// <summary>
        /// Typed as the base class, so callers see only BillType unless they cast.
        /// </summary>
        BillAppModulesConfiguration AppConfiguration { get; set; }
    }
}
