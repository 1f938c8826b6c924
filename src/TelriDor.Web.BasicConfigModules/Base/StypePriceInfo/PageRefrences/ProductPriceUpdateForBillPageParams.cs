using System;
namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo.PageRefrences
{
    /// <summary>
    /// 单据调整商品价格借口参数
    /// </summary>
    public class ProductPriceUpdateForBillPageParams :StypePmPriceInfoPageParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public string Generatetype { get; set; }

        /// <summary>
        /// 价格类型(调整类型)
        /// </summary>
        public string PriceType { get; set; }

        /// <summary>
        /// 是否显示0库存,默认显示
        /// </summary>
        public int Displayzero { get; set; } = 1;

        /// <summary>
        /// 编码
        /// </summary>
        public string EntryCode { get; set; } = string.Empty;

        /// <summary>
        /// 规格
        /// </summary>
        public string Standard { get; set; } = string.Empty;

        /// <summary>
        /// 型号
        /// </summary>
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// 产地
        /// </summary>
        public string Area { get; set; } = string.Empty;

        /// <summary>
        /// 排序字段
        /// </summary>
        public string Sortfield { get; set; } =string.Empty;

        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortType { get; set; } =string.Empty;

        /// <summary>
        /// 是否显示停用，默认没有选择的时候，默认显示停用
        /// </summary>
        public int ShowStop { get; set; } = 1;
        

        /// <summary>
        /// 售价范围最小值
        /// </summary>
        public decimal? MinPrice { get; set; }

        /// <summary>
        /// 售价范围最大值
        /// </summary>
        public decimal? MaxPrice { get; set; }



    }
}
