using TelriDor.Web.Core.Pages;
using System;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine
{
    /// <summary>
    /// Serializable so the filter set can be kept between requests together with the provider that
    /// holds it.
    /// </summary>
    [Serializable]
    public class InOutStockTotalLinePageParam : PageBaseParams
    {
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 分类ID
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        /// 单位ID
        /// </summary>
        public int unittype { get; set; }
        /// <summary>
        /// Category filter, sent to the procedure as an empty string when null.
        /// </summary>
        public string Categoryid { get; set; }
        /// <summary>
        /// 是否为双击进入
        /// 0--单击；
        /// 1--双击商品列表；
        /// 2--双击日期合计列表
        /// </summary>
        public string IsDoubleClick { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 助记符
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }
        /// <summary>
        /// 品牌ID
        /// </summary>
        public string BrandID { get; set; }
    }
}
