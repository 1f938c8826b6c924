/*
 * Declares an empty parameter class with no members in the SreachOrderNotComplete namespace.
 */
using System.Web;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SreachOrderNotComplete
{
    public class SreachOrderNotCompletePagaParams
    {

    }
}
