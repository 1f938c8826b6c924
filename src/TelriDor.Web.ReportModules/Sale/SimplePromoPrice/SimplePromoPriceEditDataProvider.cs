/*
 * Declares an empty class named SimplePromoPriceEditDataProvider with no fields or methods.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    public class SimplePromoPriceEditDataProvider
    {
    }
}
