using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    ///     余额表查询参数
    /// </summary>
    [Serializable]
    public class AccountBalanceTableQueryParams : PageParamsDto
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
        ///     单据代码-起始代码

        /// </summary>
        public string UserCodeStart { get; set; }

        /// <summary>
        ///     单据代码-终止代码

        /// </summary>
        public string UserCodeEnd { get; set; }

        /// <summary>
        /// 科目类型

        /// </summary>
        public BasAccountType AccountType { get; set; }

        /// <summary>
        ///     科目级次-科目级次查询条件的起始

        /// </summary>
        public int ATypeGradeStart { get; set; }

        /// <summary>
        ///     科目级次-科目级次查询条件的结束

        /// </summary>
        public int ATypeGradeEnd { get; set; }

        /// <summary>
        /// 期末余额-起始余额 

        /// </summary>
        public decimal? TotalStart { get; set; }

        /// <summary>
        /// 期末余额-结束余额
        /// </summary>
        public decimal? TotalEnd { get; set; }
        
        /// <summary>
        /// 核算类型

        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 账本格式

        /// </summary>
        public Enum.Report.BookFormat BookFormats { get; set; }

        /// <summary>
        ///    金额显示方式
        ///   <para>  FALSE 正负显示

        ///    TRUE 借贷方显示</para> 
        /// </summary>
        public bool AmountDisplayMode { get; set; }

        /// <summary>
        ///只显示末级科目

        /// </summary>
        public bool DisplayEndLevelAccount { get; set; }

        /// <summary>
        ///含未记账凭证

        /// </summary>
        public bool IncludeUnbookkeptVouchers { get; set; }


        /// <summary>
        ///显示无数据科目

        /// </summary>
        public bool ShowAccountsWithoutData { get; set; }

        /// <summary>
        ///显示科目合计

        /// </summary>
        public bool ShowAccountsWithTotalData { get; set; }
        
         /// <summary>
        ///  显示结转损益结转凭证
        /// </summary>
        public bool IncludingProfitVoucher { get; set; }
       
    }
}
