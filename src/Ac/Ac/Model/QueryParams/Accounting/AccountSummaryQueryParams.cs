using Ac.Model.Enum;
using System;

namespace Ac.Model.QueryParams.Accounting
{ 
    /// <summary>
    /// 账薄类报表通用参数
    /// </summary>
    [Serializable]
    public class AccountSummaryQueryParams : PageParamsDto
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
        ///     记账状态
        /// </summary>
        public int BookkStatus { get; set; }

        /// <summary>
        ///     科目级次
        /// </summary>
        public int ATypeGrade { get; set; }

        /// <summary>
        /// 核算类型

        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        ///     科目
        /// </summary>
        public string CreateTypeId { get; set; }
        /// <summary>
        ///     凭证号-起始页

        /// </summary>
        public int? VoucherNoStart { get; set; }

        /// <summary>
        ///     凭证号-终止页

        /// </summary>
        public int? VoucherNoEnd { get; set; }

        /// <summary>
        /// 账簿格式

        /// </summary>
        public Enum.Report.BookFormat BookFormats { get; set; }

        /// <summary>
        ///显示科目合计

        /// </summary>
        public bool ShowAccountsWithTotalData { get; set; }
        
    }
}
