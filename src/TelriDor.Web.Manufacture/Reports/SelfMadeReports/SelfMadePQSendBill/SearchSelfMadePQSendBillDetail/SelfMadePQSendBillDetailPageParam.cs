using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePQSendBill.SearchSelfMadePQSendBillDetail
{
    /// <summary>
    /// Page parameters for the detail report; the controller fills BillType.
    /// </summary>
    [Serializable]
    public class SelfMadePQSendBillDetailPageParam : PageBaseParams
    {
        //操作员
        public int OperatorID { get; set; }
        //单据类型
        public int BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public Int64 BillNumberID { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string SIDs { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string OrderBillCode { get; set; }
        /// <summary>
        /// 计划任务单号
        /// </summary>
        public string TaskBillCode { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string EIDs { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string WIDs { get; set; }
        /// <summary>
        /// 批次
        /// </summary>
        public string StockTypeIds { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public string PTypeIDs { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PIDs { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandIDs { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
		public string OrderState { get; set; }
        /// <summary>
        /// 单据备注
        /// </summary>
		public string Comment { get; set; }
        /// <summary>
        /// 商品摘要
        /// </summary>
		public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }


        /// <summary>
        /// 审核状态
        /// </summary>
        public int AuditState { get; set; } = -1;
        /// <summary>
        /// 是否跳过首次查询
        /// </summary>
        public bool IsSkipFirstSearch { get; set; } = true;

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
