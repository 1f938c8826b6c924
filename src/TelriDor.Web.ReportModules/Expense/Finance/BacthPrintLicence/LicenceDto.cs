/*
 * Holds one bill's values as plain settable properties with no logic: its identity (long
 * BillNumberId, BillType, BillCode), OperatorId, AID with five name strings, the decimal J_Total
 * and D_Total, BillDate kept as text, and Comment.
 */
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Finance.BacthPrintLicence
{
    public class LicenceDto
    {
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public string BillCode { get; set; }


        public int OperatorId { get; set; }

        public int AID { get; set; }
        public string AFullName { get; set; }
        public decimal J_Total { get; set; }
        public decimal D_Total { get; set; }
        public string BillDate { get; set; }
        public string EFullName { get; set; }
        public string BFullName { get; set; }
        public string DFullName { get; set; }
        public string CFullName { get; set; }
        public string Comment { get; set; }


    }
}
