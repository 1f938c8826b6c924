/*
 * Maps rows of a bank journal import sheet by header text through Column attributes. Every
 * sheet-mapped field is a string that starts out empty, so amounts and the business date arrive as
 * raw text and have to be parsed before use. The counterpart, handler, settlement type and
 * currency are given by name or code rather than id. Cid and Rate carry no Column attribute and
 * are numeric, unlike the text fields around them.
 */
using System;
using Ac.Model.Attr;

namespace Ac.Model.System.Excel.Entity
{
    /// <summary>
    /// 银行日记账导入Dto
    /// </summary>
    [Serializable]
    public class Ac_Bill_Cashier_Account_Import_Dto : ImportExportBase
    {
        /// <summary>
        /// 银行账户名称
        /// </summary>
        [Column("银行账户名称", TextAlign.Left)]
        public string Acfullname { get; set; } = string.Empty;

        /// <summary>
        /// Numeric and not tied to any sheet column. It stays 0 until something assigns it, for
        /// example from CidName.
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// A decimal with no Column attribute. It stays 0 until something sets it.
        /// </summary>
        public decimal Rate { get; set; }


        /// <summary>
        /// 业务日期
        /// </summary>
        [Column("业务日期", TextAlign.Left)]
        public string BusinessDate { get; set; } = string.Empty;
         

        /// <summary>
        /// 经手人名称
        /// </summary>
        [Column("经手人名称", TextAlign.Left)]
        public string Efullname { get; set; } = string.Empty;

        /// <summary>
        /// 结算方式
        /// </summary>
        [Column("结算方式名称", TextAlign.Left)]
        public string SettlementTypeName { get; set; } = string.Empty;

        /// <summary>
        /// 结算号
        /// </summary>
        [Column("结算号", TextAlign.Left)]
        public string SettlementNo { get; set; } = string.Empty;

        /// <summary>
        /// 对方单位编号
        /// </summary>
        [Column("对方单位编号", TextAlign.Left)]
        public string Bfullname { get; set; } = string.Empty;


        /// <summary>
        /// 币种名称
        /// </summary>
        [Column("币种名称", TextAlign.Left)]
        public string CidName { get; set; } = string.Empty;

        /// <summary>
        /// 原币借方
        /// </summary>
        [Column("原币借方", TextAlign.Left)]
        public string BorrowTotalY { get; set; } = string.Empty;

        /// <summary>
        /// 原币贷方
        /// </summary>
        [Column("原币贷方", TextAlign.Left)]
        public string LoanTotalY { get; set; } = string.Empty;

         

        /// <summary>
        /// 摘要
        /// </summary>
        [Column("摘要", TextAlign.Left)]
        public string Comment { get; set; } = string.Empty;


         
        

    }
}
