/*
 * Holds the result of a paged AR/AP bill query. RowCount and PageCount describe the paging.
 * BillInfo holds one entry per bill, with its amounts and flags. BTypeInfo holds opening and
 * period totals per business partner, split into regular and advance amounts. Neither list is
 * initialised here, so either one stays null until it is assigned.
 */
namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail.Entity
{
    using System;
    using System.Collections.Generic;

    [System.SerializableAttribute()]
    public class QueryArApBillInfoEntity
    {
        public int RowCount { get; set; }

        public int PageCount { get; set; }

        /// <summary>
        /// Stays null, not an empty list, until whoever builds the result assigns it.
        /// </summary>
        public List<ARAPBillInfoEntity> BillInfo { get; set; }

        public List<BTypeInfoEntity> BTypeInfo { get; set; }
    }

    [System.SerializableAttribute()]
    public class ARAPBillInfoEntity
    {
        /// <summary>
        /// Stores the bill type as a plain int. BillName carries its display text separately.
        /// </summary>
        public int BillType { get; set; }

        public string BillName { get; set; }
        public long BillNumberId { get; set; }
        
        public long BillID { get; set; }

        public string BillCode { get; set; }

        public DateTime BillDate { get; set; }

        public int SID { get; set; }

        public int BID { get; set; }

        public int CID { get; set; }

        public int DID { get; set; }

        public int EID { get; set; }

        public string SFullName { get; set; }

        public string BFullName { get; set; }

        public string CFullName { get; set; }

        public string DFullName { get; set; }

        public string EFullName { get; set; }

        /// <summary>
        /// 期末未结
        /// </summary>
        public decimal UnSettledTotal { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 单据是否有变动
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// 供方往来明细表 上一单期末未结分摊为0时，需要不选中单据
        /// </summary>
        public bool IsChecked { get; set; }
    }

    [System.SerializableAttribute()]
    public class BTypeInfoEntity
    {
        /// <summary>
        /// Typed long here, while the bill rows in ARAPBillInfoEntity carry BID as int.
        /// </summary>
        public long BID { get; set; }

        /// <summary>
        /// Stored as a long number, not a bool. No values are defined in this class.
        /// </summary>
        public long IsClient { get; set; }

        /// <summary>
        /// 初期
        /// </summary>
        public decimal InitTotal { get; set; }

        /// <summary>
        /// 本期
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 预收/预付：初期
        /// </summary>
        public decimal PreInitTotal { get; set; }

         /// <summary>
        /// 预收/预付：本期
        /// </summary>
        public decimal PreTotal { get; set; }

        /// <summary>
        /// 查询预收/预付的规则(0：2023年01月01日之后本地存在预收预付， 1：其余) 
        /// </summary>
        public int ExpenseToAr { get; set; }
    }

}
