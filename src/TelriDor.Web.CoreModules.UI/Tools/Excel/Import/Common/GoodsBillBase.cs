/*
 * Holds the header fields of an imported goods bill: codes and names for the store, parties,
 * employee, department and currency, alongside their resolved integer IDs and nullable money
 * totals. Strings default to empty and Rate defaults to 1, while the unset totals stay null. Maker
 * and IsIni are read-only computed values, so a mapper cannot assign them.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{

    using TelriDor.Web;

    public class GoodsBillBase
    {
        public string BillCode { get; set; } = string.Empty;

        /// <summary>
        /// A bill that is never given a date keeps DateTime.MaxValue, not the default minimum date.
        /// </summary>
        public System.DateTime BillDate { get; set; } = System.DateTime.MaxValue;

        public string Explain { get; set; } = string.Empty;

        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// Reads SessionManager.EID on every access, so the value follows the current session
        /// instead of being stored on the object.
        /// </summary>
        public int Maker { get { return SessionManager.EID; } }

        public string MakerName { get; set; }

        public int BillType { get; set; }

        public long BillNumberId { get; set; }

        public string StypeCode { get; set; } = string.Empty;

        public string SFullName { get; set; } = string.Empty;

        public string DealBCode { get; set; } = string.Empty;

        public string DealBName { get; set; } = string.Empty;

        public string BtypeCode { get; set; } = string.Empty;

        public string BFullName { get; set; } = string.Empty;

        public string EmployeeCode { get; set; } = string.Empty;

        public string EFullName { get; set; } = string.Empty;

        public string DepartmentCode { get; set; } = string.Empty;

        public string DFullName { get; set; } = string.Empty;

        public string CurrencyCode { get; set; } = string.Empty;

        public string CFullName { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to 1 rather than 0 when no currency rate is supplied.
        /// </summary>
        public decimal Rate { get; set; } = 1M;

        /// <summary>
        /// Always 1. There is no setter.
        /// </summary>
        public int IsIni { get { return 1; } }

        /// <summary>
        /// The resolved IDs default to 0 when unset, while CID and ARAPACID are nullable and stay
        /// null.
        /// </summary>
        public int SID { get; set; }

        public int DealBID { get; set; }

        public int BID { get; set; }

        public int EID { get; set; }

        public int DID { get; set; }

        public int? CID { get; set; }

        public int calcType { get; set; }

        public bool IsStandardMoney { get; set; }

        public int? ARAPACID { get; set; }

        public decimal? TotalInMoney { get; set; }

        public decimal? NTotalInMoney { get; set; }

        public decimal? CompleteTotal { get; set; }

        public decimal? NCompleteTotal { get; set; }

        public decimal? TotalMoney { get; set; }

        public decimal? NTotalMoney { get; set; }

        public decimal? PreferenceMoney { get; set; }

        public decimal? NPreferenceMoney { get; set; }

        public decimal? NChargeOffTotal { get; set; }

        public decimal? ChargeOffTotal { get; set; }

        public int? ChargeOffBID { get; set; }

        public int? ChargeOffType { get; set; }

        public decimal? Tax { get; set; }

        public decimal? Discount { get; set; }

        public decimal? TotalQty { get; set; }

        public decimal? DiscountMoney { get; set; }

        public decimal? NDiscountMoney { get; set; }

        public decimal? ServiceDiscountMoney { get; set; }

        public decimal? NServiceDiscountMoney { get; set; }

        public decimal? TaxMoney { get; set; }

        public decimal? NTaxMoney { get; set; }
    }
}
