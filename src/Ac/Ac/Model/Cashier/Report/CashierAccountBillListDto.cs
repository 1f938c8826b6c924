/*
 * Holds one row of a cashier account bill listing: the business date and its text form, the
 * cashier period, debit, credit and running totals, currency and rate, counterpart and handler ids
 * with their names, the reconciliation state and date, and creation and modification details. Most
 * fields are plain settable properties, so BusinessDateStr, AccountCheckDateStr and the name
 * fields stay null until whoever builds the row fills them. CreateDateStr and ModifyDateStr
 * differ: they are read-only and recomputed from the nullable dates each time they are read.
 */
using System;
using SqlSugar;
namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class CashierAccountBillListDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string CashierPeriod { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int FYear { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int FMonth { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int Eid { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public long SettlementType { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SettlementNo { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Bfullname { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Efullname { get; set; }


        /// <summary>
        /// 
        /// </summary>
        public int AccountCheckState { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime? AccountCheckDate { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string? AccountCheckDateStr { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int CreateId { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int ModifyId { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string? CreateDateStr
        {
            // No setter, so the text always follows the current CreateDate and cannot be assigned
            // on its own.
            get
            {
                // The null-conditional operator returns null when CreateDate is null. Otherwise
                // the value is formatted with a 24-hour clock, so 2:05:09 pm prints its time part
                // as 14:05:09. MM is the month and mm is the minute. The ':' characters become the
                // current culture's time separator.
                return CreateDate?.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public string? ModifyDateStr
        {
            // Read-only like CreateDateStr, so it always reflects the current ModifyDate.
            get
            {
                // Null while ModifyDate is null, for example on a row that was never modified.
                // Otherwise it uses the same year-month-day and 24-hour time pattern as
                // CreateDateStr.
                return ModifyDate?.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string? CreateName { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string? ModifyName { get; set; }

    }
}
