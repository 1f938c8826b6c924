using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractRejectNotify
{
    /// <summary>
    /// 委外加工拒收通知参数
    /// </summary>
    [Serializable]
    public class SubcontractRejectNotifyPageParams : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 仓位类别ID
        /// </summary>
        public string StockTypeID { get; set; }

        /// <summary>
        /// 委外加工拒收通知单号
        /// </summary>
        public string SubcontractRejectBillCode { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        //扩展

        /// <summary>
        /// 原始单据编号
        /// </summary>
        public string OrderBillCode { get; set; }

        /// <summary>
        /// 委外加工任务单号
        /// </summary>
        public string SubcontractTaskBillCode { get; set; }

        /// <summary>
        /// 委外加工发料单号
        /// </summary>
        public string SubcontractPQSendBillCode { get; set; }

        /// <summary>
        /// 委外加工质检报告单号
        /// </summary>
        public string SubcontractQCBillCode { get; set; }

        /// <summary>
        /// 商品摘要备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
