using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;

namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// 关联业务-单据金额6个默认左右
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PrePriceDto : IDto
    {
        /// <summary>
        /// 商品档案买价1
        /// </summary>
        public decimal? PreBuyPrice1 { get; set; }
        /// <summary>
        /// 商品档案买价2
        /// </summary>
        public decimal? PreBuyPrice2 { get; set; }

        /// <summary>
        /// 商品档案买价3
        /// </summary>
        public decimal? PreBuyPrice3 { get; set; }

        /// <summary>
        /// 商品档案买价4
        /// </summary>
        public decimal? PreBuyPrice4 { get; set; }

        /// <summary>
        /// 商品档案买价5
        /// </summary>
        public decimal? PreBuyPrice5 { get; set; }

        /// <summary>
        /// 商品档案卖价1
        /// </summary>
        public decimal? PreSalePrice1 { get; set; }

        /// <summary>
        /// 商品档案卖价2
        /// </summary>
        public decimal? PreSalePrice2 { get; set; }

        /// <summary>
        /// 商品档案卖价3
        /// </summary>
        public decimal? PreSalePrice3 { get; set; }

        /// <summary>
        /// 商品档案卖价4
        /// </summary>
        public decimal? PreSalePrice4 { get; set; }

        /// <summary>
        /// 商品档案卖价5
        /// </summary>
        public decimal? PreSalePrice5 { get; set; }

        /// <summary>
        /// 商品档案卖价6
        /// </summary>
        public decimal? PreSalePrice6 { get; set; }

        /// <summary>
        /// 商品档案卖价7
        /// </summary>
        public decimal? PreSalePrice7 { get; set; }

        /// <summary>
        /// 商品档案卖价8
        /// </summary>
        public decimal? PreSalePrice8 { get; set; }

        /// <summary>
        /// 商品档案卖价9
        /// </summary>
        public decimal? PreSalePrice9 { get; set; }

        /// <summary>
        /// 商品档案卖价10
        /// </summary>
        public decimal? PreSalePrice10 { get; set; }

        /// <summary>
        /// 商品档案零售价
        /// </summary>
        public decimal? RetailPrice { get; set; }

        /// <summary>
        /// 商品档案最高售价
        /// </summary>
        public decimal? TopSalePrice { get; set; }

        /// <summary>
        /// 商品档案最低售价
        /// </summary>
        public decimal? LowSalePrice { get; set; }

        /// <summary>
        /// 商品档案参考售价
        /// </summary>
        public decimal? Recprice { get; set; }

    }
}
