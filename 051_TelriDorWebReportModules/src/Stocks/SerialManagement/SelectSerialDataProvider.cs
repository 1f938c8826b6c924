using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Utils;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Web.PrintModels;
using TelriDor.Web.ReportModules.Common.Services;

namespace TelriDor.Web.ReportModules.Stocks.SerialManagement
{
    /// <summary>
    /// Declares no members; it adds nothing to the base object.
    /// </summary>
    public class SelectSerialDataProvider 
    {
    }
}
