/*
 * Declares an empty parameter class with no properties or behavior of its own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement
{
    public class SelectSerialPageParam 
    {

    }
}
