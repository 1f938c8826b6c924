using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 商品按区域汇总 返回模型
    /// </summary>
    public class GetPTypeAreaDataResModel
    {
        /// <summary>
        /// Totals are carried as strings, so the empty result reports "0" for quantity and amount
        /// while the auxiliary-unit total stays empty.
        /// </summary>
        public string SumQty { get; set; } = "0";  //查询商品总计 数量合计
        /// <summary>
        /// Auxiliary quantity defaults to empty rather than "0", so a caller cannot treat a missing
        /// value as a number without checking.
        /// </summary>
        public string SumAuxUnitQty { get; set; } = "";  //查询商品总计 辅单位数量合计
        public string SumTotal { get; set; } = "0";    //查询商品总计 金额合计

        /// <summary>
        /// Starts as an empty list, so a report with no warehouse rows serializes as an empty array
        /// instead of null.
        /// </summary>
        public IList<PTypeAreaData> BodyList { get; set; }= new List<PTypeAreaData>();
    }

    /// <summary>
    /// 指定商品按仓库账
    /// </summary>
    public class PTypeAreaData
    {
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KTypeID { get; set; }
        /// <summary>
        /// 仓库代码
        /// </summary>
        public string KTypeCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string KTypeName { get; set; }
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
        /// 价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 商品总金额
        /// </summary>
        public string Total { get; set; }
    }
}
