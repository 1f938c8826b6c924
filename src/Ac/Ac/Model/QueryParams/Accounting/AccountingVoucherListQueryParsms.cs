using System;

namespace Ac.Model.QueryParams.Accounting
{
    /// <summary>
    /// 凭证列表查询参数
    /// </summary>
    [Serializable]
    public class AccountingVoucherListQueryParsms : SortParsms
    {
        /// <summary>
        ///     套账编号
        /// </summary>
        public int[] Sid { get; set; }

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
        ///     类别
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        ///     凭证号-起始页
        /// </summary>
        public int VoucherNoStart { get; set; }

        /// <summary>
        ///     凭证号-终止页
        /// </summary>
        public int VoucherNoEnd { get; set; }

        /// <summary>
        ///     草稿状态
        /// </summary>
        public bool IsDraft { get; set; }

        /// <summary>
        ///     不平状态
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        ///     作废状态
        /// </summary>
        public bool IsDiscard { get; set; }

        /// <summary>
        ///     审核状态
        /// </summary>
        public bool IsReviewed { get; set; }

        /// <summary>
        ///     签字状态
        /// </summary>
        public bool IsSign { get; set; }

        /// <summary>
        ///     记账状态
        /// </summary>
        public bool IsBook { get; set; }

        /// <summary>
        ///     未审核
        /// </summary>
        public bool NotReviewed { get; set; }

        /// <summary>
        ///     未签字 
        /// </summary>
        public bool NotSign { get; set; }

        /// <summary>
        ///     来源类型
        /// </summary>
        public int SourceType { get; set; }

        /// <summary>
        ///     备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        ///     分单录入
        /// </summary>
        public string DetailComment { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int[] CreateIds { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int[] BookIds { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public int[] ReviewedIds { get; set; }

        /// <summary>
        /// 签字人
        /// </summary>
        public int[] SignIds { get; set; }

        /// <summary>
        /// 核算维度
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public int Direction { get; set; }

        /// <summary>
        /// 总金额-起始金额
        /// </summary>
        public decimal TotalStart { get; set; }

        /// <summary>
        /// 总金额-结束金额
        /// </summary>
        public decimal TotalEnd { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int[] Bids { get; set; }
        
        /// <summary>
        /// 部门
        /// </summary>
        public int[] Dids { get; set; }
        
        /// <summary>
        /// 职员
        /// </summary>
        public int[] Eids { get; set; }
    }
}
