/*
 * Holds a bill's header, its detail rows and its multiple-account rows as LoadBill returns them.
 * LoadBill fills it by mapping a PayAddBillOutputEntity, then binds user-defined index fields onto
 * the header and user-defined detail fields onto each row in Details.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Arap.PayAddBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Arap.PayAddBill.Dtos
{
    [AutoInverseMap(typeof(PayAddBillOutputEntity))]
    public class PayAddBillOutput
    {
        /// <summary>
        /// Unlike the detail rows' int? BillNumberID, the header keeps a 64-bit id, which is the
        /// same type LoadBill takes as its argument.
        /// </summary>
        public Int64 BillNumberID { get; set; }
        public int BID { get; set; }
        public int EID { get; set; }
        public int DID { get; set; }
        public int? KID { get; set; }
        public string BillCode { get; set; }
        public string BillDate { get; set; }
        public decimal? TotalMoney { get; set; }
        public string EndCaseDate { get; set; }
        public string EndCaseUser { get; set; }
        public decimal? Rate { get; set; }
        public int? CID { get; set; }
        public decimal? NTotalMoney { get; set; }
        /// <summary>
        /// GetPassBillByBillnumberIds counts a bill as posted when its index row has draft=0.
        /// </summary>
        public int Draft { get; set; }
        public int? DraftKeeper { get; set; }
        public string Resume { get; set; }
        public int? SettleState { get; set; }
        public int? SettleStyle { get; set; }
        public decimal? PreferenceMoney { get; set; }
        public decimal? NPreferenceMoney { get; set; }
        public int Pass { get; set; }
        public int? Maker { get; set; }
        public int? DealBID { get; set; }
        public int? Creator { get; set; }
        public int? Modifier { get; set; }
        public int? Deleter { get; set; }
        public decimal? NCompleteTotal { get; set; }
        public int BillType { get; set; }
        public int PayType { get; set; }
        public bool IsSUploader { get; set; }
        public string EndCaseComment { get; set; }
        public int? IsInvoice { get; set; }
        public int? ApproveState { get; set; }
        /// <summary>
        /// LoadBill reads Count on this list and binds user-defined detail data onto each row, so
        /// the mapping must leave it non-null. An empty list simply skips the binding.
        /// </summary>
        public List<AddebtBillDetailOutput> Details { get; set; }
        public IList<MultipleAccountDetailsDto> MultipleAccount { get; set; }
        public string strSaleUsers { get; set; }
    }
}
