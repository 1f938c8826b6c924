using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 年度损益表 查询参数
    /// </summary>
    [Serializable]
    public class YearIncomeStatementQueryParams
    {
        /// <summary>
        ///     单据日期-年

        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string IdDepartment { get; set; }
        /// <summary>
        /// 往来单位

        /// </summary>
        public string IdBtype { get; set; }
        /// <summary>
        /// 职员

        /// </summary>
        public string IdEmployee { get; set; }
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
