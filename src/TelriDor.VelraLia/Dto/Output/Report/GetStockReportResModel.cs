using System;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.Report
{
    /// <summary>
    /// 商品库存汇总 返回模型
    /// </summary>
    public class GetStockReportResModel
    {
        /// <summary>
        /// Sets the totals to zero and creates the list, so an empty query still returns numeric
        /// totals and an empty array.
        /// </summary>
        public GetStockReportResModel() 
        {
            //初始化参数
            SumQty = 0;
            // Totals here are decimal rather than string, unlike the per-row values in the body
            // list, so callers must parse row strings before comparing them with these sums.
            SumTotal = 0;
            // Without this the body list would be null when no stock rows match.
            BodyList = new List<GetStockReportReturnModel>(); 
        }
        /// <summary>
        /// 查询商品总计 数量合计
        /// </summary>
        public decimal SumQty { get; set; }

        /// <summary>
        /// 查询商品总计 金额合计
        /// </summary>
        public decimal SumTotal { get; set; }

        /// <summary>
        /// The settable list can be replaced by the caller; SumQty and SumTotal are not recomputed
        /// from it, so whoever fills the list must keep them in step.
        /// </summary>
        public List<GetStockReportReturnModel> BodyList { get; set; }
    }

    /// <summary>
    /// 商品库存汇总 列表数据
    /// </summary>
    public class GetStockReportReturnModel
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
        /// 批号管理
        /// </summary>
        public string UseBatch { get; set; }
        /// <summary>
        /// 序列号管理
        /// </summary>
        public string IfSerial { get; set; }
        /// <summary>
        /// 停用否
        /// </summary>
        public string IsStop { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public string StockQty { get; set; }
        /// <summary>
        /// 商品价格
        /// </summary>
        public string Price { get; set; }
        /// <summary>
        /// 商品金额
        /// </summary>
        public string Total { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// 基本单位名称
        /// </summary>
        public string BaseUnitName { get; set; }
        /// <summary>
        /// 辅单位数量
        /// </summary>
        public string AuxUnitQty { get; set; }
        /// <summary>
        /// 大单位价格
        /// </summary>
        public string BigUnitPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        public string RetailPrice { get; set; }
        /// <summary>
        /// 零售额
        /// </summary>
        public string RetailTotal { get; set; }
    }
}
