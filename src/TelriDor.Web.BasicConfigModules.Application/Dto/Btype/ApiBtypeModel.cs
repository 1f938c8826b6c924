/*
 * Flat Btype record with lower-case keys per its EntityClass attribute, carrying identity,
 * contact, bank, pricing and payment-term fields. It has no mapping or validator attribute.
 * Several fields share names with SaveBtypeInput but differ in type: SalePriceType, WithPic,
 * skmonthday, FKMonthday and IsOutsourcing are strings here. Values copied between the two
 * therefore need conversion.
 */
using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
     [EntityClass(LowerCaseKey = true)]
    public class ApiBtypeModel
     {
        public int BID { get; set; }
        public string ParId { get; set; }
        public string Typeid { get; set; }
        public int Deleted { get; set; }
        public string Usercode { get; set; }
        public string Fullname { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Tel3 { get; set; }
        public string Level { get; set; }
        /// <summary>
        /// Qualified with Config to use the BtypeType enum from TelriDor.Web.Config.
        /// </summary>
        public Config.BtypeType BtypeType { get; set; }
        public string Pycode { get; set; }
        public bool PriceTrackEnable { get; set; }
        public DateTime? Createdate { get; set; }
        /// <summary>
        /// Plain name here; in SaveBtypeInput the same-named field maps to BuyPriceType on the
        /// entity.
        /// </summary>
        public int BuyPrice { get; set; }
        public string SalePriceType { get; set; }
        /// <summary>
        /// Lower-case name kept as is; SaveBtypeInput maps its areaid to ArID.
        /// </summary>
        public string areaid { get; set; }
        public string EID { get; set; }
        /// <summary>
        /// A string, not a date, as in SaveBtypeInput.
        /// </summary>
        public string StopDate { get; set; }
        /// <summary>
        /// Nullable. The save-side validator rejects negative discounts, but nothing checks this
        /// model.
        /// </summary>
        public Decimal? SaleDiscount { get; set; }
        public Decimal? BuyDiscount { get; set; }
        public string DenominatedID { get; set; }
        public string CID { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string WebUrl { get; set; }
        public string PostCode { get; set; }
        public string WithPic { get; set; }
        public string Address { get; set; }
        public string BankAndAcount { get; set; }
        public int ExpressID { get; set; }
        public string Bank { get; set; }
        public string BankName { get; set; }
        public string TaxNumber { get; set; }
        public string Comment { get; set; }
        public int Chkskmonthday { get; set; }
        public string skmonthday { get; set; }
        /// <summary>
        /// Byte-typed, as in SaveBtypeInput, while Chkskmonthday and Chkfkmonthday beside them are
        /// ints.
        /// </summary>
        public byte CkarlimitTime { get; set; }
        public int ArlimitTime { get; set; }
        public string CQdays { get; set; }
        public int Chkfkmonthday { get; set; }
        public string FKMonthday { get; set; }
        public byte Ckpaymentltime { get; set; }
        public decimal? paymentltime { get; set; }
        public string FKCQdays { get; set; }
        public int DZdays { get; set; }
        public int DZWarningdays { get; set; }
        public int FKDZdays { get; set; }
        public string FKDZWarningdays { get; set; }
        public string LtSaleoutsday { get; set; }
        public string LtBuyinsday { get; set; }
        public string LtSaleorderday { get; set; }
        public string LtBuyorderday { get; set; }
        public string LtSalertday { get; set; }
        public string LtBuyrtday { get; set; }
        public int ValEditPrice { get; set; }
        public int IsHaveCostom { get; set; }
        public bool IsCarrier { get; set; }
        public int SonNum { get; set; }
        public string ImgRandom { get; set; }
        /// <summary>
        /// IsClient is a string in both this model and SaveBtypeInput.
        /// </summary>
        public string IsClient { get; set; }
        public string Name { get; set; }
        public string IsOutsourcing { get; set; }
     }
}
