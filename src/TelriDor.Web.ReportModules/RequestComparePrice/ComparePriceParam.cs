using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.RequestComparePrice
{
    /// <summary>
    ///  采购比价单页面参数
    /// </summary>
    [Serializable]
    public class ComparePriceParam : PageBaseParams
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 来源单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public long FromBillID { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 需求开始日期
        /// </summary>
        public string RequestStartDate { get; set; }
        /// <summary>
        /// 需求结束日期
        /// </summary>
        public string RequestEndDate { get; set; }
        /// <summary>
        /// 客户类型
        /// </summary>
        public string PCTypeID { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string ETypeID { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; } = "";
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
        /// 收货仓库
        /// </summary>
        public string PlanState { get; set; } = "";
        /// <summary>
        /// 单据状态
        /// </summary>
        public string OrderStatus { get; set; } = "";
        /// <summary>
        /// 需求执行状态
        /// </summary>
        public string RequestStatus { get; set; } = "";
        /// <summary>
        /// 完成状态
        /// </summary>
        public string DoneStatus { get; set; } = "";
    }
}
