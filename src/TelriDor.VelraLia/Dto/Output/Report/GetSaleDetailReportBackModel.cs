using System;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 销售明细表
    /// </summary>
    public class GetSaleDetailReportBackModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// 单据类型ID
        /// </summary>
        public string BillTypeID { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string BillName { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string SID { get; set; }
        /// <summary>
        /// 部门代码
        /// </summary>
        public string STypeCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string STypeName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string DealBTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBTypeName { get; set; }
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
        /// 职员ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 职员代码
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string ETypeName { get; set; }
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
        /// 基本单位
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string BaseUnitName { get; set; }
        /// <summary>
        /// 销售单位
        /// </summary>
        public string SaleUnitID { get; set; }
        /// <summary>
        /// 销售单位名称
        /// </summary>
        public string SaleUnitName { get; set; }
        /// <summary>
        /// 单位换算率
        /// </summary>
        public string UnitQty { get; set; }
        /// <summary>
        /// 成交单价
        /// </summary>
        public string UnitPrice { get; set; }
        /// <summary>
        /// 成交金额
        /// </summary>
        public string Total { get; set; }
        /// <summary>
        /// 毛利
        /// </summary>
        public string MlTotal { get; set; }
        /// <summary>
        /// 辅单位数量
        /// </summary>
        public string AuxUnitQty { get; set; }
    }
}
