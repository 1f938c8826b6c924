/*
 * Read-side detail row of a settle-pay bill, which the Galbenia Agg attribute marks as a non-root
 * member under PreSettlePayBillOutputEntity.
 */
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    [Agg(root = false)]
    public class PreSettlePayBillDetailOutputEntity : BillBase_DetailsModel
    {
        public BillType BillType { get; set; }
        public string Remarks { get; set; }
        public int AID { get; set; }
        public string AFullName { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public decimal Total { get; set; }

        public int TeamNo { get; set; }
        public int SID { get; set; }
        public int VipID { get; set; }
        public int OrderBillType { get; set; }
        /// <summary>
        /// Both order-link ids default to -1, so a row whose order fields are never set keeps -1
        /// rather than 0.
        /// </summary>
        public int OrderBillId { get; set; } = -1;
        public string OrderBillCode { get; set; }
        public int OrderBillNumberID { get; set; } = -1;

        public decimal NTotal { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
    }

}
