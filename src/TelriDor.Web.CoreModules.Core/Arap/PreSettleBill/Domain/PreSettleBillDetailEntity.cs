/*
 * Plain data for one detail row of the bill, with no behaviour; PreSettleBillEntity carries a list
 * of these as its Details.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettleBill.Domain
{
public class PreSettleBillDetailEntity
    {
        public int __RowIndex { get; set; }

        public long BillNumberID { get; set; }

        public BillType BillType { get; set; }

        public string Remarks { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public string usercode { get; set; }

        public string fullname { get; set; }

        public decimal Total { get; set; }

        public int TeamNo { get; set; }

        public int ID { get; set; }

        public int SID { get; set; }

        public int VipID { get; set; }

        /// <summary>
        /// Starts at -1 rather than 0, as OrderBillNumberID does, so a row that never has these set
        /// carries -1. OrderBillType keeps the default 0.
        /// </summary>
        public int OrderBillId { get; set; } = -1;

        public int OrderBillType { get; set; }

        public int OrderBillNumberID { get; set; } = -1;

        public decimal NTotal { get; set; }

        public int ShowOrder { get; set; }

        public bool Draft { get; set; }

        public int RedWord { get; set; }

        public bool IsIni { get; set; }
        
    }
}
