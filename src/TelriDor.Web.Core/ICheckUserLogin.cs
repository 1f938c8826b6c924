/*
 * Validation returns a bool and outputs a redirect URL, alongside the page controller.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Core
{
    public interface ICheckUserLogin
    {
        IPageController PageController { get; }

        bool Validation(out string redirectUrl);
    }
}
