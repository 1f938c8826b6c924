using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Sale.SimplePromoPrice
{
    /// <summary>
    /// Carries both the values shown on the edit page and those posted back to SaveData.
    /// </summary>
    [Serializable]
    public class SimplePromoPriceEditPagaParams : PageBaseParams
    {

        /// <summary>
        /// 新建修改参数
        /// </summary>
        public string Mode { get; set; }


        /// <summary>
        /// 商品ID
        /// </summary>
        public string PId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullname { get; set; }
        /// <summary>
        /// 业务对象ID
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 业务对象名称
        /// </summary>
        public string BFullname { get; set; }
        /// <summary>
        /// 员工id
        /// </summary>
        public string EId { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 采购员ID
        /// </summary>
        public string KId { get; set; }
        /// <summary>
        /// 采购员名称
        /// </summary>
        public string KFullname { get; set; }
        /// <summary>
        /// 促销价格
        /// </summary>
        public decimal PromotePrice { get; set; }
        /// <summary>
        /// 促销Id
        /// </summary>
        public string PromoteId { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string UId { get; set; }
    }
}
