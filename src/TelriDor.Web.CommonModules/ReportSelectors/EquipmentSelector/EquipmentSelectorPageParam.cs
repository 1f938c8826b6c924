/*
 * Equipment selector parameters: ParId and Filter feed the query, IfMult enables the header
 * checkbox, and IfStop, defaulting to 1, is sent as @IsStop.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentSelector
{
    [Serializable]
    public class EquipmentSelectorPageParam : PageBaseParams
    {
        public string ParId { get; set; }
        public bool IfMult { get; set; }
        public bool IfSelParid { get; set; }
        public string Filter { get; set; }
        public int IfStop { get; set; } = 1;

        public EquipmentSelectorPageParam()
        {
        }
    }
}
