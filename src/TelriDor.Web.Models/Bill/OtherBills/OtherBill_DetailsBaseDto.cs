/*
 * Adds a custom assistant unit string and its Assistant list to the other-bill detail line,
 * without the IDto interface.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Models.Bill.OtherBills
{
    /// <summary>
    /// 对应【SDF】
    /// </summary>

    public class OtherBill_DetailsBaseDto : OtherBill_DetailsBaseModel
    {

        public string CustomAssistantUnit { get; set; }

        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
