using Galbenia.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.ReportModules.Stocks.StockTurnover
{
    [Serializable]
    public class StockTurnoverPageParam : PageBaseParams
    {
        /// <summary>
        /// 商品类别
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandID { get; set; }
        /// <summary>
        /// 季节
        /// </summary>
        public string ParID { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 价格类别
        /// </summary>
        public string PCID { get; set; }
        /// <summary>
        /// 店仓
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string BillType { set; get; }
        /// <summary>
        /// Column paging applies to the store columns; the row page is tracked separately in
        /// pageNo.
        /// </summary>
        public int ColumnPageIndex { get; set; }
        /// <summary>
        /// Defaults to five store columns per page when the client sends nothing.
        /// </summary>
        public int ColumnPageSize { get; set; } = 5;
        /// <summary>
        /// 页数
        /// </summary>
        public int pageNo { set; get; }

        /// <summary>
        /// 显示零库存
        /// </summary>
        public int IsShowZero { get; set; }
    }
}
