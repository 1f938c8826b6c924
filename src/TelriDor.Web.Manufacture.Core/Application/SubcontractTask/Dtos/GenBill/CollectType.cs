using System;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractTask.Dtos.GenBill
{
    /// <summary>
    /// Flags enum: the values are separate bits, so DealBID | EID | DID = 7. This is a different
    /// type from the in-house CollectType of the same name, even though EID and DID share its
    /// values.
    /// </summary>
    [Flags]
    public enum CollectType
    {
        /// <summary>
        /// Takes bit 1 here, where the in-house CollectType uses WID.
        /// </summary>
        DealBID = 1,
        /// <summary>
        /// 往来单位
        /// </summary>
        EID = 2,
        /// <summary>
        /// 单据明细ID
        /// </summary>
        DID = 4,
        // the subcontract task report page's names of these groupings: its task rows, subcontractors and operators
        None = 0,
        Row = DID,
        Supplier = DealBID,
        Operator = EID
    }
}
