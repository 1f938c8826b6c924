using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.ReportModules.RequestList;
using System;

namespace TelriDor.Web.ReportModules.RequestList
{
    /// <summary>
    /// 费用申请单查询页面参数
    /// </summary>
    [System.Serializable]
    public class RequestListQueryPara : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据序号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; } = "";
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 客户类型编号
        /// </summary>
        public string PCTypeID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ETypeID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; } = "";
        /// <summary>
        /// 商品类型
        /// </summary>
        public string PTypeID { get; set; } = "";
        /// <summary>
        /// 部门
        /// </summary>
        public string DTypeID { get; set; } = "";
        /// <summary>
        /// 备注1
        /// </summary>
        public string Comment { get; set; } = "";
        /// <summary>
        /// 备注2
        /// </summary>
        public string Explain { get; set; } = "";
        /// <summary>
        /// 备注3
        /// </summary>
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 计划收货仓库编号
        /// </summary>
        public string PlanState { get; set; } = "";     //计划收货仓库编号
        /// <summary>
        /// 审批状态
        /// </summary>
        public string IfAudit { get; set; } = "";     //审批状态
        /// <summary>
        /// 请购执行状态
        /// </summary>
        public string IsBuy { get; set; } = "";     //请购执行状态
        /// <summary>
        /// 订货执行状态
        /// </summary>
        public string IsOrder { get; set; } = "";     //订货执行状态
        /// <summary>
        /// 询价执行状态
        /// </summary>
        public string IsAsk { get; set; } = "";     //询价执行状态
    }
}
