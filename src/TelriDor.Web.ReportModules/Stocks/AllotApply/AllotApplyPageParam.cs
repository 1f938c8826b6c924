using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.AllotApply
{
    /// <summary>
    /// 调拨申请单查询参数
    /// </summary>
    [Serializable]
    public class AllotApplyPageParam : PageBaseParams
    {
        /// <summary>
        /// BillType is not passed to the query procedure.
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 系列
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        ///经办人
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 调入仓库
        /// </summary>
        public string KInID { get; set; }
        /// <summary>
        /// 调出仓库
        /// </summary>
        public string KOutID { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public int OrderStatus { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public string AuditStatus { get; set; }
        /// <summary>
        /// 包含停用
        /// </summary>
        public bool IncludeStop { get; set; }
    }
}
