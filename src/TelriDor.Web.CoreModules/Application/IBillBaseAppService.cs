
/*
 * Extends the base bill service contract with a settable bill configuration object.
 */
namespace TelriDor.Web.CoreModules.Application
{
    public interface IBillBaseAppService : TelriDor.IBillBaseAppService
    {
        BillAppModulesConfiguration AppConfiguration { get; set; }
    }
}
