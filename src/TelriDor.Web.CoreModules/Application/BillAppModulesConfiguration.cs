/*
 * Holds one setting, the bill type, for a bill application service.
 */
using TelriDor.Web.CoreModules.Application.Sale;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.Application
{
    public class BillAppModulesConfiguration
    {
        public BillType BillType { get; set; }
    }
}
