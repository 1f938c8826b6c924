/*
 * Returns a page's user-defined parameter object through a method call rather than a property.
 */
namespace TelriDor.Web.Core.UserDefine
{
    public interface IPageUserDefineParams
    {
        IUserDefineProperty UserDefineParams();
    }
}
