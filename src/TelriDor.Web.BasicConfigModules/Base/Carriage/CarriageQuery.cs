/*
 * Login-required carriage query page that only renders its view.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Carriage
{
    using Galbenia.Web.Script;

    [NeedLogin]
    public class CarriageQuery : Page
    {
    }
}
