using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeMaterialReport.Detail
{
    /// <summary>
    /// 自制领用明细参数
    /// </summary>
    [Serializable]
    public class SelfMadeMaterialDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// ParID
        /// </summary>
        public string Parid { get; set; } 

        /// <summary>
        /// Unitconvert
        /// </summary>
        public int Unitconvert { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public int IsDraft { get; set; }
        /// <summary>
        /// BillCode
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; } = ""; 
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; } = ""; 
        /// <summary>
        /// 产品类别
        /// </summary>
        public string Pcid { get; set; } = ""; 

        /// <summary>
        /// BrandId
        /// </summary>
        public string BrandId { get; set; } = "";

        /// <summary>
        /// 仓库
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 产品
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 领用人
        /// </summary>
        public string MakerID { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public string AuditState { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 其他过滤条件
        /// </summary>
        public string Filter { get; set; }
    }
}
