/*
 * Input for a save or post: the header fields, detailsin for the upper table, detailsout for the
 * lower table, and the custom-column data. BillIndexSave sends the header fields and overwrites
 * BillNumberId on insert. The detail saves copy BillNumberId and BillType into every row, and
 * CustomColumnsSave receives UserDefineIndex and UserDefineDetail.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public class BuyExpenseDistributionBillEntity  
    {
        /// <summary>
        /// -1 marks a bill not yet stored; after the insert it holds the id returned by the
        /// procedure.
        /// </summary>
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public int SID { get; set; }
        public string SFullName { get; set; }
        public int Maker { get; set; }
        public string makername { get; set; }
        public int Reviser { get; set; }
        public int Poster { get; set; }
        public string ReviserName { get; set; }
        public string PosterName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public DateTime CheckTime { get; set; }
        public DateTime Posttime { get; set; }
        public decimal TotalMoney { get; set; }
        public int Period { get; set; }
        public string Explain { get; set; }
        public string Comment { get; set; }
        public string RedReason { get; set; }
        public bool Draft { get; set; }
        public int IfAudit { get; set; }
        public int RedWord { get; set; }
        public int ShareMode { get; set; }
        public int WriteOff { get; set; }
        public DateTime WriteOffDate { get; set; }
        public bool IsRevisedAfterChecked { get; set; }
        public bool IsAppended { get; set; }
        public DateTime BillTime { get; set; }

        /// <summary>
        /// Must not be null when saving, because both lists are enumerated without a null check.
        /// </summary>
        public List<BuyExpenseDistributionBillFeeDetailEntity> detailsin { get; set; }
        public List<BuyExpenseDistributionBillBuyOrDerDetailEntity> detailsout { get; set; }
        public Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    } 
}
