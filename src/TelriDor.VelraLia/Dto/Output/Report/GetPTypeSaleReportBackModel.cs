using System;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 商品台账 返回模型
    /// </summary>
    public class GetPTypeSaleReportBackModel
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PTypeID { get; set; }
        /// <summary>
        /// 上级ID
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 子结点数
        /// </summary>
        public string SonNum { get; set; }
        /// <summary>
        /// 级次
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 商品代码
        /// </summary>
        public string PTypeCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string PTypeName { get; set; }
        /// <summary>
        /// 商品全名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 拼音码
        /// </summary>
        public string PyCode { get; set; }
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
        /// 停用否
        /// </summary>
        public string IsStop { get; set; }
        /// <summary>
        /// 商品数量
        /// </summary>
        public string BaseQty { get; set; }
        /// <summary>
        /// 商品价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 商品金额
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
