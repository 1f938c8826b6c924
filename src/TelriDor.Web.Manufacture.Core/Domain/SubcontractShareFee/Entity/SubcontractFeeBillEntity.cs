/*
 * Plain data row for the fee lines that SubcontractShareFeeIndexEntity holds in its FeeDetails
 * list; it has no behaviour of its own.
 */
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractShareFee.Entity
{
    //分包费                                                                                               
    /// <summary>                                                                                           
    ///     分包费表体实体                              
    /// </summary>
    public class SubcontractFeeBillEntity
    {
        /// <summary>
        /// BillNumberId and BillType name the owning bill, as the same pair does on the other row
        /// types here.
        /// </summary>
        public long BillNumberId { get; set; }
        public int BillType { get; set; }
        public int Id { get; set; }
        public int FeeType { get; set; }
        public int AId { get; set; }
        /// <summary>
        /// Total and NTotal follow the document's pairing of an amount with an N-prefixed twin,
        /// like TotalMoney and NTotalMoney.
        /// </summary>
        public Decimal Total { get; set; }
        public Decimal NTotal { get; set; }
        /// <summary>
        /// The three From fields together point at one source row, the same shape the receive
        /// product rows use.
        /// </summary>
        public long FromBillNumberId { get; set; }
        public int FromBillType { get; set; }
        public long FromBillId { get; set; }
        public string Remarks { get; set; }
        public int DealBId { get; set; }
        public int BId { get; set; }
        public int SId { get; set; }
        public bool Draft { get; set; }
        public int RedWord { get; set; }
        public int ShowOrder { get; set; }
    }
}
