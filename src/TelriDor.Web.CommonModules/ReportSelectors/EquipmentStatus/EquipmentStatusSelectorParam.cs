/*
 * Parameters for the equipment status selector; Filter is matched as a substring of status names.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentStatus
{
    [Serializable]
    public class EquipmentStatusSelectorParam : PageBaseParams
    {
        public string Filter { get; set; }
        public bool IfMult { get; set; }
    }
}
