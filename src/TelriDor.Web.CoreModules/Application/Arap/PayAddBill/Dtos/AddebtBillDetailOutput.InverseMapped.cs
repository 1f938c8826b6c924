/*
 * Carries one detail row of a bill back to callers: PayAddBillAppService.LoadBill gets a list of
 * these as PayAddBillOutput.Details and then binds user-defined detail data onto each row.
 */
using System;
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos
{
    /// <summary>
    /// The attribute ties this class to AddebtBillDetailEntity for the mapper, which LoadBill
    /// relies on when it maps a loaded bill.
    /// </summary>
    [AutoInverseMap(typeof(AddebtBillDetailEntity))]
    public class AddebtBillDetailOutput
    {
        public int ID { get; set; }
        public string RowID { get; set; }
        /// <summary>
        /// Per the service's own comments, the N-prefixed amounts are base-currency values and the
        /// unprefixed ones are original-currency values. On save, CaculateMoney rounds each
        /// non-null amount with ToTotal and counts null as zero when summing.
        /// </summary>
        public decimal? Total { get; set; }
        public decimal? CompleteTotal { get; set; }
        public decimal? NTotal { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public decimal? Preference { get; set; }
        public decimal? PreferenceRate { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public string Purpose { get; set; }
        public int? IntRowOrder { get; set; }
        public string FullName { get; set; }
        public DateTime? SettleDate { get; set; }
        /// <summary>
        /// When a save runs with IsIni set, CaculateMoney copies the row's recomputed CompleteTotal
        /// and NCompleteTotal into these two fields on the input row.
        /// </summary>
        public decimal? IniCompleteTotal { get; set; }
        public decimal? IniNCompleteTotal { get; set; }
        public int? BID { get; set; }
        public int? EID { get; set; }
        public int? DID { get; set; }
        public int? KID { get; set; }
        public int? BillType { get; set; }
        public int? BillNumberID { get; set; }
        public int? InvoiceMemoID { get; set; }
        public string strSaleUsers { get; set; }
    }
}
