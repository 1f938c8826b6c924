using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Line
{
    [Serializable]
    public class StockStatusLinePageParam : PageBaseParams
    {
        public StockStatusLinePageParam()
        {
            // The operator defaults to the current session's user when the parameters are created.
            this.OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        /// <summary>
        /// 父级商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 子级商品ID
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 显示真实存货数据
        /// </summary>
        public bool DisplayTrueStockData { get; set; }

        /// <summary>
        /// 显示停用仓库存储
        /// </summary>
        public bool DisplayStop { get; set; }

        /// <summary>
        /// 多价体系
        /// </summary>
        public string PriceType { get; set; }

        /// <summary>
        /// 查询日期
        /// </summary>
        public string SearchDate { get; set; }

        /// <summary>
        /// 显示0库存
        /// </summary>
        public bool DisplayZero { get; set; }

        /// <summary>
        /// 显示负库存
        /// </summary>
        public bool DisplayRed { get; set; }

        /// <summary>
        /// 显示在途
        /// </summary>
        public bool DisplayAllot { get; set; }

        /// <summary>
        /// 总库存父商品名称，参数在界面未显示
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 总库存子商品名称，参数在界面未显示
        /// </summary>
        public string SPFullName { get; set; }

        /// <summary>
        /// 物料ID
        /// </summary>
        public string ItemID { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品拼音码
        /// </summary>
        public string pycode { get; set; }

        /// <summary>
        /// 厂家货号
        /// </summary>
        public string EntryCode { get; set; }

        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }

        /// <summary>
        /// 最小库存量
        /// </summary>
        public string MinQty { get; set; }

        /// <summary>
        /// 最大库存量
        /// </summary>
        public string MaxQty { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 显示类别路径
        /// </summary>
        public bool DisplayPath { get; set; }

        /// <summary>
        /// Not sent to the procedure by the line data provider; DisplayStop is the flag that is
        /// sent.
        /// </summary>
        public bool DisplayStopStock { get; set; }

        /// <summary>
        /// 商品类别编码，多个以逗号分隔
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品品牌编码，多个以逗号分隔
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 商品分类，多个以逗号分隔
        /// </summary>
        public string StockTypeID { get; set; }

        /// <summary>
        /// 排序类型
        /// </summary>
        public string SortType { get; set; }
    }
}
