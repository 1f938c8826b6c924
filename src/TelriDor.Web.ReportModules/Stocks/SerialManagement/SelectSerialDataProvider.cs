/*
 * Declares an empty class with no fields, properties or methods of its own.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement
{
    public class SelectSerialDataProvider 
    {
    }
}
