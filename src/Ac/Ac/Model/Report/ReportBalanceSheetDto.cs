using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// One balance sheet row carries two side-by-side items, with fields suffixed 1 and 2.
    /// </summary>
    [Serializable]
    public class ReportBalanceSheetDto
    {
        /// <summary>
        /// 账套Id
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public Int16 FYear { get; set; }
        /// <summary>
        /// 会计月份
        /// </summary>
        public byte FMonth { get; set; }
        /// <summary>
        /// 行次1
        /// </summary>
        public Int16 LineNumber1 { get; set; }

        /// <summary>
        /// 科目1
        /// </summary>
        public string ItemName1 { get; set; } = string.Empty;
        /// <summary>
        /// 期初金额1
        /// </summary>
        public decimal BeginTotal1 { get; set; }
        /// <summary>
        /// 期末金额1
        /// </summary>
        public decimal EndTotal1 { get; set; }
        /// <summary>
        /// 行次2
        /// </summary>
        public Int16 LineNumber2 { get; set; }

        /// <summary>
        /// 科目2
        /// </summary>
        public string ItemName2 { get; set; } = string.Empty;

        /// <summary>
        /// 期初金额2
        /// </summary>
        public decimal BeginTotal2 { get; set; }

        /// <summary>
        /// 期末金额2
        /// </summary>
        public decimal EndTotal2 { get; set; }

    }
}
