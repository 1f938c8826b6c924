/*
 * Request fields for a user's report search-condition settings.
 */
namespace TelriDor.Web.CommonModules.ReportSearchConditonConfig.Dto
{
    public class ReportSearchConditionConfigUserRequest
    {
        public string ReportName { get; set; }
        public string DataField { get; set; }
        public int ConditionPart { get; set; }
        public bool IsSelected { get; set; }
        public int Num { get; set; }
    }
}
