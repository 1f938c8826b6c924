using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 部门/职员损益表 查询类
    /// </summary>
    [Serializable]
    public class DepartmentalIncomeStatementQueryParams
    {
        /// <summary>
        ///     套账编码

        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        ///     单据日期-起始日

        /// </summary>
        public DateTime BillDateStart { get; set; }

        /// <summary>
        ///     单据日期-终止日

        /// </summary>
        public DateTime BillDateEnd { get; set; }
       
        /// <summary>
        /// 部门
        /// </summary>
        public string IdDepartment { get; set; }

        /// <summary>
        ///含未记账凭证

        /// </summary>
        public bool IncludeUnbookkeptVouchers { get; set; }

        /// <summary>
        ///显示科目合计

        /// </summary>
        public bool ShowAccountsWithTotalData { get; set; }
    }
}
