/*
 * Login-required cargo query condition page with no server-side members.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Cargo
{
    using Galbenia.Web.Script;

    [NeedLogin]
    public class CargoQueryCondition : Page
    {
    }
}
