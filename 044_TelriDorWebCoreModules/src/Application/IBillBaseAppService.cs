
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
