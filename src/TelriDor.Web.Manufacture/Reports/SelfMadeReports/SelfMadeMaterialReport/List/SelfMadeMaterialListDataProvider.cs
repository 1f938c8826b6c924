/*
 * Declares a class with no members except an empty parameterless constructor.
 */
namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.List
{
    
    public class SelfMadeMaterialListDataProvider
    {
        public SelfMadeMaterialListDataProvider()

        {  
        }
    }
}
