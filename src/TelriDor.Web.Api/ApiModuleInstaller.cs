/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace TelriDor.Web.Api
{
    public class ApiModuleInstaller
    {
        public ApiModuleInstaller()
        {
        }
    }
}
