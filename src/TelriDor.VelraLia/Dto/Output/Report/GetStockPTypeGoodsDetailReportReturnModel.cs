using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 指定商品按仓库账 返回模型
    /// </summary>
    public class GetStockPTypeItemDetailReportOutputDto : SumQtyData
    {
        /// <summary>
        /// Sum fields come from the base class; this list has no initializer, so it is null until
        /// the report code assigns it.
        /// </summary>
        public List<StockItemDetailReport> BodyList { get; set; }
    }

   

    /// <summary>
    /// 指定商品按仓库账 列表数据
    /// </summary>
    public class StockItemDetailReport
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KTypeCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KTypeName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 区域
        /// </summary>
        public string Area { get; set; }
        /// <summary>
        /// 批号ID
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 基本单位
        /// </summary>
        public string BaseUID { get; set; }
        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string BaseUnitName { get; set; }
        /// <summary>
        /// 基本数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 辅单位数量
        /// </summary>
        public string AuxUnitQty { get; set; }
        /// <summary>
        /// 辅单位
        /// </summary>
        public string SideUID { get; set; }
        /// <summary>
        /// 辅单位名称
        /// </summary>
        public string SideUnitName { get; set; }
        /// <summary>
        /// 辅单位数量
        /// </summary>
        public string SideQty { get; set; }
    }
}
