/*
 * Empty page parameter type so the account set page satisfies IPageParams.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.AccountSet
{
    public class AccountSet_Params : IPageParams
    {
    }
}
