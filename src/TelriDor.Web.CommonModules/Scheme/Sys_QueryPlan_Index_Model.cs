/*
 * Holds the four columns written to Sys_QueryPlan_index, filled from a SchemeDto by the mapper in
 * AddScheme.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.Scheme
{
    [CreateMapFrom(typeof(SchemeDto))]
    public class Sys_QueryPlan_Index_Model : IModel
    {
        public int EID { get; set; }
        public string ReportName { get; set; }
        public string QueryPlanName { get; set; }
        public bool IsDefault { get; set; }
    }
}
