/*
 * Settings for the brand selector; Filter and ParId start as empty strings rather than null, and
 * isCanAdd starts as true.
 */
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.ReportSelectors.ReportPtypeBrandSelector
{
    [System.Serializable]
    public class ReportPtypeBrandPageParam : PageBaseParams
    {
        public ReportPtypeBrandPageParam()
        {
            Filter = string.Empty;
            ParId = string.Empty;
        }
        public bool IfMult { get; set; }

        public bool IsPic { get; set; }
        public string Filter { get; set; }

        public string ParId { get; set; }

        public int IsLimit { get; set; }

        public int IfStop { get; set; }

        public bool isCanAdd { get; set; } = true;
    }
}
