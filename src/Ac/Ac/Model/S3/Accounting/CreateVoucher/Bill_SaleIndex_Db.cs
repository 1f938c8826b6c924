/*
 * Maps rows of the Bill_SaleIndex table through SqlSugar's SugarTable attribute, one property per
 * column and matched by name, holding bill identity, party ids, text and totals.
 */
using System;
using SqlSugar;


namespace Ac.Model.S3.Accounting.CreateVoucher
{
    [Serializable]
    [SugarTable("Bill_SaleIndex")]
    public class Bill_SaleIndex_Db
    {
        /// <summary>
        /// No SugarColumn attribute marks a primary key here, unlike types derived from BaseDb.
        /// </summary>
        public long BillNumberId { get; set; }
        public DateTime BillDate { get; set; }
        public string BillCode { get; set; }
        public int BillType { get; set; }
        public int BID { get; set; }
        public int DealBID { get; set; }
        public int EID { get; set; }
        public int KInID { get; set; }
        public int KOutID { get; set; }
        public int DID { get; set; }
        public int SID { get; set; }
        public int CID { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Money and quantity columns use decimal, so sums keep exact base-ten values.
        /// </summary>
        public decimal NTotalMoney { get; set; }
        public decimal NDiscountMoney { get; set; }
        public decimal NTaxMoney { get; set; }
        public decimal TotalQty { get; set; }



    }
}
