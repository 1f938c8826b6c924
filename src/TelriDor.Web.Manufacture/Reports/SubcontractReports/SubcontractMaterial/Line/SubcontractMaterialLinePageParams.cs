using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractMaterial.Line
{
    /// <summary>
    /// Key names are lower-cased when bound from the page, so client keys must match in lower case.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialLinePageParams : IPageParams
    {
        /// <summary>
        ///  仓库ID
        /// </summary>
        public string SId { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBId { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        public string PcId { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string BrandId { get; set; }
        /// <summary>
        /// 商品类型 库存或生产
        /// </summary>
        public string StockTypeID { get; set; }
        /// <summary>
        /// 截止日期
        /// </summary>
        public string SearchDate { get; set; }
        /// <summary>
        /// 显示停用商品
        /// </summary>
        public bool DisplayStop { get; set; }
        /// <summary>
        /// 显示零库存和负库存商品
        /// </summary>
        public bool DisplayZero { get; set; }
        /// <summary>
        /// 红显暂估入库（库存）、红显超库存(生产)
        /// </summary>
        public bool DisplayRed { get; set; }

        /// <summary>
        /// Passed trimmed to the list query, with null sent as empty.
        /// </summary>
        public string ItemID { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 拼音
        /// </summary>
        public string PyCode { get; set; }
        /// <summary>
        /// 助记码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }

        /// <summary>
        /// Carried with the page parameters but not passed to the list query.
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// Holds the order fragment built by the data provider's SetOrders; empty means the
        /// procedure's default order.
        /// </summary>
        public string OrderBy { get; set; }
    }
}
