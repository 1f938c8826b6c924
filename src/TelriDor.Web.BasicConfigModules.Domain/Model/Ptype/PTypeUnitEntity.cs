namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ptype {
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;

    /// <summary>
    /// One unit of a product with its conversion and price set, as used when editing a product.
    /// </summary>
    public class PTypeUnitEntity : IEntity {
        /// <summary>
        ///单位编码;
        ///
        /// </summary>
        public string UserCode { get; set; } = "";

        /// <summary>
        ///自增值;
        ///
        /// </summary>
        public int __rowIndex {
            get;
            set;
        }

        /// <summary>
        ///单位全称;
        ///
        /// </summary>
        public string FullName { get; set; } = "";

        /// <summary>
        ///计量单位;
        ///
        /// </summary>
        public string EntryCode { get; set; } = "";

        public int? OldUnitid {
            get; set;
        }

        /// <summary>
        ///预购价1;
        ///
        /// </summary>
        public decimal? PreBuyPrice1 { get; set; } = decimal.Zero;

        /// <summary>
        ///预购价2;
        ///
        /// </summary>
        public decimal? PreBuyPrice2 { get; set; } = decimal.Zero;

        /// <summary>
        ///预购价3;
        ///
        /// </summary>
        public decimal? PreBuyPrice3 { get; set; } = decimal.Zero;

        /// <summary>
        ///预购价4;
        ///
        /// </summary>
        public decimal? PreBuyPrice4 { get; set; } = decimal.Zero;

        /// <summary>
        ///预购价5;
        ///
        /// </summary>
        public decimal? PreBuyPrice5 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价1;
        ///
        /// </summary>
        public decimal? PreSalePrice1 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价2;
        ///
        /// </summary>
        public decimal? PreSalePrice2 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价3;
        ///
        /// </summary>
        public decimal? PreSalePrice3 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价4;
        ///
        /// </summary>
        public decimal? PreSalePrice4 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价5;
        ///
        /// </summary>
        public decimal? PreSalePrice5 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价6;
        ///
        /// </summary>
        public decimal? PreSalePrice6 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价7;
        ///
        /// </summary>
        public decimal? PreSalePrice7 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价8;
        ///
        /// </summary>
        public decimal? PreSalePrice8 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价9;
        ///
        /// </summary>
        public decimal? PreSalePrice9 { get; set; } = decimal.Zero;

        /// <summary>
        ///预销价10;
        ///
        /// </summary>
        public decimal? PreSalePrice10 { get; set; } = decimal.Zero;

        /// <summary>
        ///零售价;
        ///
        /// </summary>
        public decimal? RetailPrice { get; set; } = decimal.Zero;

        /// <summary>
        ///高购价;
        ///
        /// </summary>
        public decimal? TopBuyPrice { get; set; } = decimal.Zero;

        /// <summary>
        ///高销价;
        ///
        /// </summary>
        public decimal? TopSalePrice { get; set; } = decimal.Zero;

        /// <summary>
        ///低销价;
        ///
        /// </summary>
        public decimal? LowSalePrice { get; set; } = decimal.Zero;

        /// <summary>
        ///单位ID;
        ///
        /// </summary>
        public int UId {
            get; set;
        }

        /// <summary>
        /// 换算类型
        /// </summary>
        public int RateType {
            get; set;
        }

        /// <summary>
        /// 换算辅助数量
        /// </summary>
        public decimal? UnitRate {
            get; set;
        }

        /// <summary>
        /// 最小购买量
        /// </summary>
        public decimal? MinBuyQty {
            get; set;
        }

        /// <summary>
        ///参考成本价;
        ///
        /// </summary>
        public decimal? ReferCostPrice { get; set; } = decimal.Zero;

        /// <summary>
        ///第二计量单位换算数;
        ///
        /// </summary>
        public decimal? UnitRateSecond {
            get; set;
        }

        /// <summary>
        ///是否基础计量单位;
        ///
        /// </summary>
        public bool IsBaseUnitId {
            get; set;
        }

        /// <summary>
        ///是否启用;
        ///
        /// </summary>
        public bool IsUse {
            get; set;
        }
    }
}
