/*
 * Carries one order bill header and its child rows as settable properties, with no behaviour of
 * its own. Detail lines, CombinDetails rows, CombinPtypeDetails rows, fee items and per-line
 * user-defined fields each arrive in a separate list. Four of the five child types repeat the long
 * BillNumberID, so a row can be matched to this header by value. Lists, strings and nullable
 * decimals start as null, and every other member starts at its type's zero or false. A partly
 * filled instance therefore looks the same as one whose numbers were sent as zero.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// Dto for  订单主表
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OrderBillDto
	{
        

		/// <summary>
		/// Typed long, unlike the int keys such as AID or BID. A value above 2,147,483,647 fits
		/// here but would not fit any of the int fields.
		/// </summary>
		public long BillNumberID { get; set; }
		public int IfMulAccount { get; set; }
		public int AID { get; set; }
		public string AFullName { get; set; }
		public int BID { get; set; }
		public string BFullName { get; set; }
		public string OrderBillCode { get; set; }
		public int DealBID { get; set; }
		public string DealBName { get; set; }
		public int EID { get; set; }
		public string EFullName { get; set; }
		public int KID { get; set; }
		public string KFullName { get; set; }
		public int SID { get; set; }
		public string SFullName { get; set; }
		public int DID { get; set; }
		public string DFullName { get; set; }
		public int CID { get; set; }
		public string FullName { get; set; }
		/// <summary>
		/// BillDate, ReachDate, CreateDate, LastUpdateTime and DelayDate are plain strings, so this
		/// type parses and checks nothing; any text or null is accepted.
		/// </summary>
		public string BillDate { get; set; }
		public string ReachDate { get; set; }
		public string Billcode { get; set; }
		public int Billtype { get; set; }
		public string CreateDate { get; set; }
		public string LastUpdateTime { get; set; }
		public decimal TotalMoney { get; set; }
		public decimal NTotalMoney { get; set; }
		public decimal TotalQty { get; set; }
		public int Period { get; set; }
		public string Comment { get; set; }
		public string Explain { get; set; }
		public int Maker { get; set; }
		public int Reviser { get; set; }
		public decimal Discount { get; set; }
		public decimal Tax { get; set; }
		public int BillStatus { get; set; }
		public string WayMode { get; set; }
		public string WayBillCode { get; set; }
		public string ArticlesNumber { get; set; }
		public string PackWay { get; set; }
		public int CarrierUnitID { get; set; }
        /// <summary>
        /// System.String is the same type as the string keyword used elsewhere. The lower-case
        /// "unit" and "name" in this name must be written exactly so in C#.
        /// </summary>
        public String CarrierunitFullname { get; set; }
		public int IfAudit { get; set; }
		public int CanAlert { get; set; }
		public int DelayType { get; set; }
		public int DelayDay { get; set; }
		public string DelayDate { get; set; }
		/// <summary>
		/// Defaults to 0 because long does, so nothing here tells an unset link from one explicitly
		/// set to 0.
		/// </summary>
		public long FromBillNumberID { get; set; }
		public decimal Deposit { get; set; }
		public decimal NDeposit { get; set; }
		public decimal Rate { get; set; }
		public int PrePriceNum { get; set; }
		/// <summary>
		/// TotalinMoney and NTotalinMoney are separate properties from TotalMoney and NTotalMoney.
		/// Setting one pair leaves the other pair untouched.
		/// </summary>
		public decimal TotalinMoney { get; set; }
        public decimal NTotalinMoney { get; set; }
		public int arlimittime { get; set; }
		public int VIPID { get; set; }
		public string VipCardCode { get; set; }
		public decimal BalanceChargeMoney { get; set; }
        /// <summary>
        /// Typed from the MultipleAccount namespace. It is null until assigned, so readers must
        /// check it before iterating.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
		/// <summary>
		/// These flags default to false. The three child row types declare IsStop, IsGoodsBillRefer
		/// and IsDone with the same names, while IsMoneyBillRefer exists only on this header.
		/// </summary>
		public bool IsStop { get; set; }
		public bool IsGoodsBillRefer { get; set; }
		public bool IsMoneyBillRefer { get; set; }
		public bool IsDone { get; set; }

        #region BillType
        /// <summary>
        /// BillType and Billtype differ only in case and are two distinct properties; with the
        /// LowerCaseKey setting both map to the same lower-case key, which the first declared
        /// (Billtype) takes.
        /// </summary>
        public int BillType { get; set; }
        #endregion

        #region DIYColumn

        /// <summary>
        /// BillDIY_Ud1 to Ud32 match OrderDetailDto and OrderDetailUserDefineDto in name and type.
        /// Ud1–Ud15 and Ud32 are strings, Ud16–Ud25 are nullable decimals, and Ud26–Ud31 are ints.
        /// </summary>
        public string BillDIY_Ud1  { get; set; } 

		public string BillDIY_Ud2  { get; set; } 

		public string BillDIY_Ud3  { get; set; } 

		public string BillDIY_Ud4  { get; set; } 

		public string BillDIY_Ud5  { get; set; } 

		public string BillDIY_Ud6  { get; set; } 

		public string BillDIY_Ud7  { get; set; } 

		public string BillDIY_Ud8  { get; set; } 

		public string BillDIY_Ud9  { get; set; } 

		public string BillDIY_Ud10  { get; set; } 

		public string BillDIY_Ud11  { get; set; } 

		public string BillDIY_Ud12  { get; set; } 

		public string BillDIY_Ud13  { get; set; } 

		public string BillDIY_Ud14  { get; set; } 

		public string BillDIY_Ud15  { get; set; } 

		/// <summary>
		/// Nullable, so null can mark a value that was never given, which the int columns from Ud26
		/// on cannot do.
		/// </summary>
		public decimal? BillDIY_Ud16  { get; set; } 

		public decimal? BillDIY_Ud17  { get; set; } 

		public decimal? BillDIY_Ud18  { get; set; } 

		public decimal? BillDIY_Ud19  { get; set; } 

		public decimal? BillDIY_Ud20  { get; set; } 

		public decimal? BillDIY_Ud21  { get; set; } 

		public decimal? BillDIY_Ud22  { get; set; } 

		public decimal? BillDIY_Ud23  { get; set; } 

		public decimal? BillDIY_Ud24  { get; set; } 

		public decimal? BillDIY_Ud25  { get; set; } 

		/// <summary>
		/// Ud26–Ud31 are non-nullable ints, so an omitted value and an explicit 0 both read 0.
		/// </summary>
		public int BillDIY_Ud26  { get; set; } 

		public int BillDIY_Ud27  { get; set; } 

		public int BillDIY_Ud28  { get; set; } 

		public int BillDIY_Ud29  { get; set; } 

		public int BillDIY_Ud30  { get; set; } 

		public int BillDIY_Ud31  { get; set; } 

		public string BillDIY_Ud32  { get; set; } 
 
		/// <summary>
		/// BillDisplay_Ud33 to Ud50 are all strings and exist only on this header; the detail DTOs
		/// stop at BillDIY_Ud32.
		/// </summary>
		public string BillDisplay_Ud33  { get; set; } 

		public string BillDisplay_Ud34  { get; set; } 

		public string BillDisplay_Ud35  { get; set; } 

		public string BillDisplay_Ud36  { get; set; } 

		public string BillDisplay_Ud37  { get; set; } 

		public string BillDisplay_Ud38  { get; set; } 

		public string BillDisplay_Ud39  { get; set; } 

		public string BillDisplay_Ud40  { get; set; } 

		public string BillDisplay_Ud41  { get; set; } 

		public string BillDisplay_Ud42  { get; set; } 

		public string BillDisplay_Ud43  { get; set; } 

		public string BillDisplay_Ud44  { get; set; } 

		public string BillDisplay_Ud45  { get; set; } 

		public string BillDisplay_Ud46  { get; set; } 

		public string BillDisplay_Ud47  { get; set; } 

		public string BillDisplay_Ud48  { get; set; } 

		public string BillDisplay_Ud49  { get; set; } 

		public string BillDisplay_Ud50  { get; set; }
        #endregion

        /// <summary>
        /// None of the five child lists is initialised. Each is null on a new instance and stays
        /// null if nothing assigns it, which is a different state from an empty list.
        /// </summary>
        public List<OrderDetailDto> Details { get; set; }

        public List<OrderCombinDetailDto> CombinDetails { get; set; }

        public List<OrderCombinPtypeDetailDto> CombinPtypeDetails { get; set; }

        public List<OrderAcItemsDto> AcItemDetails { get; set; }

        /// <summary>
        /// Elements carry no BillNumberID or ID, so nothing inside an entry ties it to a particular
        /// detail row.
        /// </summary>
        public List<OrderDetailUserDefineDto> OrderDetailUserDefineDetails { get; set; }



    }
}
