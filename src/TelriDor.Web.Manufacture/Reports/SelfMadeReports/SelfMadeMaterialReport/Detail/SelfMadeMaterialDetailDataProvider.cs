/*
 * Declares an empty class in the report's Detail namespace, with no members.
 */
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Detail
{
    public class SelfMadeMaterialDetailDataProvider
    {


    }
}
