using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using System;

namespace Ac.Model.QueryParams.CashFlow
{
    /// <summary>
    /// 现金流量流水数据列表
    /// </summary>
    [Serializable]
    public class FlowDataDistributionListQueryParams
    {
        /// <summary>
        /// 套账组
        /// </summary>
        public int[] Sid { get; set; }

        /// <summary>
        /// 单据日期-起始日

        /// </summary>
        public DateTime BillDateStart { get; set; }

        /// <summary>
        /// 单据日期-终止日

        /// </summary>
        public DateTime BillDateEnd { get; set; }

        /// <summary>
        /// 单据代码-起始代码

        /// </summary>
        public string UserCodeStart { get; set; }

        /// <summary>
        /// 单据代码-终止代码

        /// </summary>
        public string UserCodeEnd { get; set; }

        /// <summary>
        /// 流动类型

        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 凭证号-起始页

        /// </summary>
        public int VoucherNoStart { get; set; }

        /// <summary>
        /// 凭证号-终止页

        /// </summary>
        public int VoucherNoEnd { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 分单录入
        /// </summary>
        public string DetailComment { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int[] CreateIds { get; set; }

        /// <summary>
        /// 含已完成流动凭证
        /// </summary>
        public bool IncludeAssignmentCompleteVoucher { get; set; }
    }

    /// <summary>
    /// 现金流量表公式明细
    /// </summary>
    [Serializable]
    public class FlowMeterDetailsQueryParams : FormulaReportQueryParams
    {
        /// <summary>
        /// 标题名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 公式ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 当前数据列
        /// </summary>
        public DistributionFormulaColumnType ColumnType { get; set; }
    }
}
