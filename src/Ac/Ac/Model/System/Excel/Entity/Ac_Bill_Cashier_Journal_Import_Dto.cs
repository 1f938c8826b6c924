/*
 * Maps rows of a cashier journal import sheet by header text through Column attributes. The debit
 * and credit amount columns are right-aligned and the settlement type column is centered. All
 * other mapped columns are left-aligned. Remark is nullable and has no initializer, so it is null
 * when not filled. Every other sheet-mapped string starts out empty. Amounts, the business date
 * and the settlement date are held as raw text. Accounts, counterparts, handlers and departments
 * are referred to by name or code.
 */
using System;
using Ac.Model.Attr;

namespace Ac.Model.System.Excel.Entity
{
    /// <summary>
    /// 银行账户日记账导入Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Cashier_Journal_Import_Dto : ImportExportBase
    {
        /// <summary>
        /// 摘要
        /// </summary>
        [Column("摘要", TextAlign.Left)]
        public string? Remark { get; set; } 

        /// <summary>
        /// 出纳账户名称
        /// </summary>
        [Column("出纳账户名称", TextAlign.Left)]
        public string Acfullname { get; set; } = string.Empty; 

        /// <summary>
        /// 业务日期
        /// </summary>
        [Column("业务日期", TextAlign.Left)]
        public string BusinessDate { get; set; } = string.Empty;
          
        /// <summary>
        /// 原币借方
        /// </summary>
        [Column("原币借方", TextAlign.Right)]
        public string BorrowTotalY { get; set; } = string.Empty; 

        /// <summary>
        /// 原币贷方
        /// </summary>
        [Column("原币贷方", TextAlign.Right)]
        public string LoanTotalY { get; set; } = string.Empty; 

        /// <summary>
        /// 币种名称
        /// </summary>
        [Column("币种名称", TextAlign.Left)]
        public string CidName { get; set; } = string.Empty;

        /// <summary>
        /// Numeric and without a Column attribute, unlike CidName just above it. It stays 0 until
        /// something assigns it.
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// A decimal with no Column attribute and a default of 0. A row whose rate is never set
        /// keeps 0.
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 对方科目编号
        /// </summary>
        [Column("对方科目编号", TextAlign.Left)]
        public string Afullname { get; set; } = string.Empty; 

        /// <summary>
        /// 往来单位编号
        /// </summary>
        [Column("往来单位编号", TextAlign.Left)]
        public string Bfullname { get; set; } = string.Empty; 

        /// <summary>
        /// 经手人名称
        /// </summary>
        [Column("经手人名称", TextAlign.Left)]
        public string Efullname { get; set; } = string.Empty;

        /// <summary>
        /// 部门名称
        /// </summary>
        [Column("部门名称", TextAlign.Left)]
        public string Dfullname { get; set; } = string.Empty; 

        /// <summary>
        /// 结算方式名称
        /// </summary>
        [Column("结算方式名称", TextAlign.Center)]
        public string SettlementTypeName { get; set; } = string.Empty; 

        /// <summary>
        /// 结算号
        /// </summary>
        [Column("结算号", TextAlign.Left)]
        public string SettlementNo { get; set; } = string.Empty;

        /// <summary>
        /// 结算日期
        /// </summary>
        [Column("结算日期", TextAlign.Left)]
        public string SettlementDate { get; set; } = string.Empty;
          
        
        /// <summary>
        /// 备注
        /// </summary>
        [Column("备注", TextAlign.Left)]
        public string Comment { get; set; } = string.Empty; 

    }
}
