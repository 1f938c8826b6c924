/*
 * Result of LoadBill: the header row from Web_Query_ExpenseDistributionBillIndex, the two detail
 * lists from the fee-detail and source-detail queries, and custom columns filled by
 * GetCustomColumns. Unlike the input entity it also carries CID and Rate, which are filled only if
 * the index query returns them.
 */
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Expense.BuyExpenseDistributionBill.Domain
{
    public class BuyExpenseDistributionBillOutputEntity
    {
        /// <summary>
        /// Comes from the index query's result, not from the id passed to LoadBill.
        /// </summary>
        public long BillNumberId { get; set; }
        public string BillDate { get; set; }
        public string BillCode { get; set; }
        public BillType BillType { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int CID { get; set; }
        public decimal Rate { get; set; }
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
        /// Assigned from ToList results, so after a successful load both lists are non-null, though
        /// possibly empty.
        /// </summary>
        public List<BuyExpenseDistributionBillFeeDetailOutputEntity> detailsin { get; set; }
        public List<BuyExpenseDistributionBillBuyOrDerDetailOutputEntity> detailsout { get; set; }
        public Web.BillPublicService.UserDefine.Entity.UserDefineBillIndexEntity UserDefineIndex { get; set; }
        public List<Web.BillPublicService.UserDefine.Entity.UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
}
