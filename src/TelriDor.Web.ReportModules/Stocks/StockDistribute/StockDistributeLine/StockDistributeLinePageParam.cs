using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Stocks.StockDistribute.StockDistributeLine
{
    /// <summary>
    /// Filter and paging values sent to Web_QueryStockDistributingLine. ColumnPageIndex is
    /// zero-based and ColumnPageSize defaults to 5 customers per column page. The initialised
    /// defaults (PID "1", SID "2", cost columns shown) apply whenever the client leaves a value
    /// unset.
    /// </summary>
    [Serializable]
    public class StockDistributeLinePageParam : PageBaseParams
    {
        /// <summary>
        /// 导出是否显示全部数据
        /// </summary>
        public bool FullDataMode { get; set; }
        /// <summary>
        /// 用户ID:
        /// </summary>
        public int operatorid { get; set; }
        /// <summary>
        /// 库存起始页码(从0开始)
        /// </summary>
        public int ColumnPageIndex { get; set; }
        /// <summary>
        ///  每页显示库存数
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;

       /// <summary>
       /// 过滤:编号：
       /// </summary>
        public string PID { get; set; } = "1";
        /// <summary>
        /// 过滤:类别编号：
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 过滤:仓库编号：
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 过滤:库位编号：
        /// </summary>
        public string WID { get; set; }
        /// <summary>
        /// 过滤:往来单位ID：
        /// </summary>
        public string DealBID { get; set; }
        /// <summary>
        /// 过滤:品牌ID：
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 过滤:季节：
        /// </summary>
        public string SID { get; set; } = "2";
        /// <summary>
        /// 过滤:第几个库存分布表
        /// </summary>
        public int StockPageNo { get; set; } = 1;
        /// <summary>
        /// 过滤:双计量单位转换
        /// </summary>
        public string UnitConvert { get; set; }
        /// <summary>
        /// 过滤:显示零库存
        /// </summary>
        public int ShowZeroStock { get; set; }
        /// <summary>
        /// 过滤:显示零商品
        /// </summary>
        public int ShowZeroGoods { get; set; } = 1;
        /// <summary>
        /// 过滤:显示停用商品
        /// </summary>
        public int ShowStopGoods { get; set; }
        /// <summary>
        /// 过滤:显示成本单价
        /// </summary>
        public int IsDisplayCostPrice { get; set; } = 1;
        /// <summary>
        /// 过滤:显示成本金额
        /// </summary>
        public int IsDisplayCostTotal { get; set; } = 1;
        /// <summary>
        /// 过滤:显示零仓库
        /// </summary>
        public int ShowZeroWID { get; set; }
        /// <summary>
        /// 过滤:显示零往来单位
        /// </summary>
        public int ShowZeroDealBID { get; set; }
        /// <summary>
        /// 过滤:查询往来单位存货
        /// </summary>
        public int QueryWID { get; set; }
        /// <summary>
        /// 过滤:查询往来库位
        /// </summary>
        public int QueryDealBID { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// 过滤:短编码：
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 过滤:规格型号：
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 过滤:计量单位：
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 过滤:产地：
        /// </summary>
        public string ProducingArea { get; set; }

        /// <summary>
        /// 数量辅助显示方式
        /// </summary>
        public int DisplayQty { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 排序字段名称
        /// </summary>
        public string SortField { get; set; }
        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortType { get; set; }
    }
}
