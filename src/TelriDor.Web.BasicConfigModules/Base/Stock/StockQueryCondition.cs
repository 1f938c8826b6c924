/*
 * Login-protected page class with an empty constructor and no members of its own.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Application.Services.Stock;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    [NeedLogin()]
    public class StockQueryCondition : Page
    {
        public StockQueryCondition()
        {

        }

    }
}
