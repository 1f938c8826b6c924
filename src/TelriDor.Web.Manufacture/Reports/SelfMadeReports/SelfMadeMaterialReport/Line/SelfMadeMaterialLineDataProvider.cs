/*
 * Declares a class with no members except an empty parameterless constructor.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Line
{
    
    public class SelfMadeMaterialLineDataProvider
    {
        public SelfMadeMaterialLineDataProvider()

        {  
        }
    }
}
