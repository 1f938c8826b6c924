/*
 * Extends the transfer detail line with a custom assistant unit string and its list of Assistant
 * entries.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill.AllotModules
{
    /// <summary>
    /// 对应【AllotBill_Dto
    /// 】
    /// </summary>
    public class AllotBill_DetailsBaseDto : AllotBill_DetailsBaseModel, IDto
    {

        public string CustomAssistantUnit { get; set; }

        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
