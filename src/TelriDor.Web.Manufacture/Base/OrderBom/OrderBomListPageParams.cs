using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.OrderBom
{
    /// <summary>
    ///     订单BOM列表参数
    /// </summary>
    [Serializable, EntityClass(LowerCaseKey = true)]
    public class OrderBomListPageParams : IPageParams, IPageOrderBy
    {
        /// <summary>
        /// 树状图查询条件
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 要选中的父节点
        /// </summary>
        public int BomId { get; set; }
        /// <summary>
        /// 树状图查询条件
        /// </summary>
        public long BillNumberId { get; set; } 
        /// <summary>
        /// 树状图查询条件
        /// </summary>
        public int Id { get; set; } 
        /// <summary>
        /// 排序
        /// </summary>
        public string OrderBy { get; set; } = string.Empty;
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; } = string.Empty;
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; } = string.Empty;
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; } = string.Empty;
        /// <summary>
        /// BOM编码
        /// </summary>
        public string BomCode { get; set; } = string.Empty;
        /// <summary>
        /// BOM名称
        /// </summary>
        public string BomName { get; set; } = string.Empty;
        /// <summary>
        /// 商品
        /// </summary>
        public string OrderPid { get; set; } = string.Empty;

        /// <summary>
        /// BOM部门
        /// </summary>
        public string BomMaker { get; set; } = string.Empty;

        /// <summary>
        /// 订单部门
        /// </summary>
        public string OrderMaker { get; set; } = string.Empty;

        /// <summary>
        /// BOM摘要
        /// </summary>
        public string BomComment { get; set; } = string.Empty;
        /// <summary>
        /// 订单摘要
        /// </summary>
        public string OrderComment { get; set; } = string.Empty;

        /// <summary>
        /// 是否审核
        /// </summary>
        public int IfAudit { get; set; } = 9;
    }
}
