using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadePlan.Tree
{
    /// <summary>
    /// 自制件计划查询(列表)参数模型
    /// </summary>
    [System.Serializable]
    public class SelfMadePlanListPageParams : PageBaseParams
    {
        /// <summary>
        /// 单据起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 单据结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 计划起始日期
        /// </summary>
        public string PlanStartDate { get; set; }

        /// <summary>
        /// 计划结束日期
        /// </summary>
        public string PlanEndDate { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        public string WID { get; set; }

        /// <summary>
        /// 经手人Id
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 分类Id
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 品牌Id
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 审核状态值         -1：全部，1：未审核，2：已审核，3：审核中
        /// </summary>
        public string AuditState { get; set; }

        /// <summary>
        /// 终止状态值         -1：全部，0：未终止，1：已终止
        /// </summary>
        public string AbortState { get; set; }

        /// <summary>
        /// 报工状态值         -1：全部，1：未报工，2：报工中，3：已完成
        /// </summary>
        public string TaskState { get; set; }

        /// <summary>
        /// 完工状态值         -1：全部，1：未完工，2：完工中，3：已完成
        /// </summary>
        public string DoneState { get; set; }

        /// <summary>
        /// 上级分类Id
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WFullname { get; set; }

        /// <summary>
        /// 经手人名字
        /// </summary>
        public string EFullname { get; set; }

        /// <summary>
        /// 商品名字
        /// </summary>
        public string PFullname { get; set; }

        /// <summary>
        /// 分类名字
        /// </summary>
        public string PCFullname { get; set; }

        /// <summary>
        /// 品牌名字
        /// </summary>
        public string BrandFullname { get; set; }
    }
}
