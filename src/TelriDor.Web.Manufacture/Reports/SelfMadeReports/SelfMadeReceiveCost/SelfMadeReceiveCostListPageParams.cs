using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeReceiveCost
{
    /// <summary>
    /// Filters for the receipt cost report; serialized with the page state.
    /// </summary>
    [Serializable]
    public class SelfMadeReceiveCostListPageParams : PageBaseParams
    {
        /// <summary>
        /// 查询开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 查询结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 当前部门ID
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public int IsDraft { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; } = "";
        /// <summary>
        /// 供应商ID
        /// </summary>
        public string Pcid { get; set; } = "";
        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string BrandID { get; set; } = "";
        /// <summary>
        /// 部门ID
        /// </summary>
        public string KID { get; set; } = "";
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string WID { get; set; } = "";
        /// <summary>
        /// [对方部门]
        /// </summary>
        public string DID { get; set; } = "";
        /// <summary>
        /// 职员ID
        /// </summary>
        public string EID { get; set; } = "";
        /// <summary>
        /// 款号
        /// </summary>
        public string Explain { get; set; } = "";
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; } = "";
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullName { get; set; } = "";
        /// <summary>
        /// 商品供应商全称
        /// </summary>
        public string PCFullName { get; set; }
        /// <summary>
        /// 商品品牌全称
        /// </summary>
        public string BrandName { get; set; }
        /// <summary>
        /// 部门全名
        /// </summary>
        public string KFullName { get; set; } = "";
        /// <summary>
        /// [仓库]全名
        /// </summary>
        public string WFullName { get; set; } = "";
        /// <summary>
        /// [对方部门]全名
        /// </summary>
        public string DFullName { get; set; } = "";
        /// <summary>
        /// [职员]全名
        /// </summary>
        public string EFullName { get; set; } = "";
    }
}
