/*
 * A manager that holds a configuration, with Execute and an IsOn check.
 */
namespace TelriDor.Web.Core.UserParam {
    public interface IParseGspxManager {
        IParseGspxManagerConfiguration Configuration { get; set; }

        void Execute();

        bool IsOn();
    }
}
