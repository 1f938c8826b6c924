/*
 * Holds one bill-level row of settlement data as plain properties with no behaviour: identifiers,
 * party and staff names, amount columns and a block of BillDIY_Ud fields.
 * GatheringBillOutputEntity keeps a list of these rows in BillDetails, next to its GoodsDetails
 * list of CompleteTotalByGoodsOutputEntity rows. Nothing here checks or computes a value, so every
 * field is whatever the code filling it sets.
 */
namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain
{
    public class CompleteTotalByBillOutputEntity
    {
        public int GoodsBillNumberID { get; set; }
        public int MoneyBillNumberID { get; set; }
        /// <summary>
        /// Billdate is kept as a string, not a DateTime, so this type does no date parsing or
        /// formatting.
        /// </summary>
        public string Billdate { get; set; }
        public int ID { get; set; }
        public bool Draft { get; set; }
        public string BillCode { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int EID { get; set; }
        public string EUserCode { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public string CFullName { get; set; }
        /// <summary>
        /// The N-prefixed totals are independent decimals; nothing here ties them together, so for
        /// example NCompleteTotal plus NUnCompleteTotal is not checked against NTotalMoney.
        /// </summary>
        public decimal NTotalMoney { get; set; }
        public decimal NTotalInMoney { get; set; }
        public decimal NChargeoffTotal { get; set; }
        public decimal NPreferenceMoney { get; set; }
        public decimal NUnCompleteTotal { get; set; }
        public decimal NCompleteTotal { get; set; }
        /// <summary>
        /// IsCheckAccount and ifyearbill are strings while Draft is a bool, and
        /// GatheringBillOutputEntity holds its year flag as the bool IfYearBill, so moving that
        /// flag between the two types needs a conversion.
        /// </summary>
        public string IsCheckAccount { get; set; }
        public int GoodsBillID { get; set; }
        public int RedWord { get; set; }
        public string ifyearbill { get; set; }
        public int BillType { get; set; }
        public string Comment { get; set; }
        public string DealbName { get; set; }
        public int ShowOrder { get; set; }
        public decimal Rate { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int InOrOut { get; set; }
        /// <summary>
        /// The BillDIY_Ud fields are grouped by type: 1 to 15 are strings, 16 to 25 nullable
        /// decimals, 26 to 31 ints, and 32 is a string again.
        /// </summary>
        public string BillDIY_Ud1 { get; set; }
        public string BillDIY_Ud2 { get; set; }
        public string BillDIY_Ud3 { get; set; }
        public string BillDIY_Ud4 { get; set; }
        public string BillDIY_Ud5 { get; set; }
        public string BillDIY_Ud6 { get; set; }
        public string BillDIY_Ud7 { get; set; }
        public string BillDIY_Ud8 { get; set; }
        public string BillDIY_Ud9 { get; set; }
        public string BillDIY_Ud10 { get; set; }
        public string BillDIY_Ud11 { get; set; }
        public string BillDIY_Ud12 { get; set; }
        public string BillDIY_Ud13 { get; set; }
        public string BillDIY_Ud14 { get; set; }
        public string BillDIY_Ud15 { get; set; }
        /// <summary>
        /// For the nullable decimals a null means no value, which stays distinct from 0, whereas
        /// the int fields from 26 to 31 read 0 when never set.
        /// </summary>
        public decimal? BillDIY_Ud16 { get; set; }
        public decimal? BillDIY_Ud17 { get; set; }
        public decimal? BillDIY_Ud18 { get; set; }
        public decimal? BillDIY_Ud19 { get; set; }
        public decimal? BillDIY_Ud20 { get; set; }
        public decimal? BillDIY_Ud21 { get; set; }
        public decimal? BillDIY_Ud22 { get; set; }
        public decimal? BillDIY_Ud23 { get; set; }
        public decimal? BillDIY_Ud24 { get; set; }
        public decimal? BillDIY_Ud25 { get; set; }
        public int BillDIY_Ud26 { get; set; }
        public int BillDIY_Ud27 { get; set; }
        public int BillDIY_Ud28 { get; set; }
        public int BillDIY_Ud29 { get; set; }
        public int BillDIY_Ud30 { get; set; }
        public int BillDIY_Ud31 { get; set; }
        public string BillDIY_Ud32 { get; set; }
    }
}
