using System;

namespace Ac.Model.Report
{
    /// <summary>
    /// One account row of the finance-versus-business reconciliation. For each of opening, debit,
    /// credit and closing it carries the finance figure (Cw), the business figure (Yw) and their
    /// difference (Ce).
    /// </summary>
    [Serializable]
    public class FinancialBusinessReconciliationDto
    {
        public int Aid { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 科目编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 科目排序位置
        /// </summary>
        public int Sort { get; set; }
        
        /// <summary>
        /// 期初合计的财务数据
        /// </summary>
        public decimal IniTotalCw { get; set; }

        /// <summary>
        /// 期初合计的业务数据
        /// </summary>
        public decimal IniTotalYw { get; set; }

        /// <summary>
        /// 期初合计的差额
        /// </summary>
        public decimal IniTotalCe { get; set; }

        /// <summary>
        /// 借方合计的财务数据
        /// </summary>
        public decimal AddTotalCw { get; set; }

        /// <summary>
        /// 借方合计的业务数据
        /// </summary>
        public decimal AddTotalYw { get; set; }

        /// <summary>
        /// 借方合计的差额
        /// </summary>
        public decimal AddTotalCe { get; set; }

        /// <summary>
        /// 贷方合计的财务数据
        /// </summary>
        public decimal MinTotalCw { get; set; }

        /// <summary>
        /// 贷方合计的业务数据
        /// </summary>
        public decimal MinTotalYw { get; set; }

        /// <summary>
        /// 贷方合计的差额
        /// </summary>
        public decimal MinTotalCe { get; set; }

        /// <summary>
        /// 期末合计的财务数据
        /// </summary>
        public decimal EndTotalCw { get; set; }

        /// <summary>
        /// 期末合计的业务数据
        /// </summary>
        public decimal EndTotalYw { get; set; }

        /// <summary>
        /// 期末合计的差额
        /// </summary>
        public decimal EndTotalCe { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDelete { get; set; }
    }
}
