/*
 * Names the price sources in Chinese and maps price-field keys to those names. The const strings
 * hold the labels, and GetPriceSourceName turns a key string into one of them, returning an empty
 * string for any key it does not know. DiscountPrice, the sale and buy unit-price labels, and the
 * {0}-formatted PreSet_Buy_Price and PreSet_Sale_Price are not returned by that lookup.
 */
namespace TelriDor.Web.Languages
{
    /// <summary>
    /// PreSet_Buy_Price and PreSet_Sale_Price take the price number as {0}. For example,
    /// string.Format(PreSet_Sale_Price, 3) gives "预设售价3", the same text as PreSalePrice3.
    /// </summary>
    public class PriceName_Lang
    {

        /// <summary>
        ///本币基本单位折后单价
        /// </summary>
        public const string DiscountPrice = "本币基本单位折后单价";

        /// <summary>
        ///销售单价
        /// </summary>
        public const string Sale_Price = "销售单价";

        /// <summary>
        ///销售含税单价
        /// </summary>
        public const string Sale_Tax_Price = "销售含税单价";

        /// <summary>
        ///销售折后单价
        /// </summary>
        public const string Sale_Discount_Price = "销售折后单价";

        /// <summary>
        ///采购单价
        /// </summary>
        public const string Buy_Price = "采购单价";

        /// <summary>
        ///采购含税单价
        /// </summary>
        public const string Buy_Tax_Price = "采购含税单价";

        /// <summary>
        ///采购折后单价
        /// </summary>
        public const string Buy_Discount_Price = "采购折后单价";


        /// <summary>
        ///预设进价{0}
        /// </summary>
        public const string PreSet_Buy_Price = "预设进价{0}";
        /// <summary>
        ///预设售价{0}
        /// </summary>
        public const string PreSet_Sale_Price = "预设售价{0}";


        /// <summary>
        ///预设售价1
        /// </summary>
        public const string PreSalePrice1 = "预设售价1";


        /// <summary>
        ///预设售价2
        /// </summary>
        public const string PreSalePrice2 = "预设售价2";


        /// <summary>
        ///预设售价3
        /// </summary>
        public const string PreSalePrice3 = "预设售价3";


        /// <summary>
        ///预设售价4
        /// </summary>
        public const string PreSalePrice4 = "预设售价4";


        /// <summary>
        ///预设售价5
        /// </summary>
        public const string PreSalePrice5 = "预设售价5";


        /// <summary>
        ///预设售价6
        /// </summary>
        public const string PreSalePrice6 = "预设售价6";


        /// <summary>
        ///预设售价7
        /// </summary>
        public const string PreSalePrice7 = "预设售价7";


        /// <summary>
        ///预设售价8
        /// </summary>
        public const string PreSalePrice8 = "预设售价8";


        /// <summary>
        ///预设售价9
        /// </summary>
        public const string PreSalePrice9 = "预设售价9";


        /// <summary>
        ///预设售价10
        /// </summary>
        public const string PreSalePrice10 = "预设售价10";


        /// <summary>
        ///零售价
        /// </summary>
        public const string RetailPrice = "零售价";


        /// <summary>
        ///最高售价
        /// </summary>
        public const string TopSalePrice = "最高售价";
        /// <summary>
        ///最低售价
        /// </summary>
		public const string LowSalePrice = "最低售价";
  

        /// <summary>
        ///预设进价1
        /// </summary>
        public const string PreBuyPrice1 = "预设进价1";

        /// <summary>
        ///预设进价2
        /// </summary>
        public const string PreBuyPrice2 = "预设进价2";

        /// <summary>
        ///预设进价3
        /// </summary>
        public const string PreBuyPrice3 = "预设进价3";

        /// <summary>
        ///预设进价4
        /// </summary>
        public const string PreBuyPrice4 = "预设进价4";

        /// <summary>
        ///预设进价5
        /// </summary>
        public const string PreBuyPrice5 = "预设进价5";

        /// <summary>
        ///最高进价
        /// </summary>
        public const string PreSet_TOP_BuyPrice = "最高进价";

        /// <summary>
        ///参考成本
        /// </summary>
        public const string ReferCostPrice = "参考成本";

        /// <summary>
        ///最近售价
        /// </summary>
        public const string RecAmgSTypeSalePrice = "最近售价";

        /// <summary>
        ///最近进价
        /// </summary>
        public const string RecAmgSTypeBuyPrice = "最近进价";

        /// <summary>
        /// Matches the key against 22 known keys by exact, case-sensitive ordinal comparison.
        /// Example: "PreSalePrice3" returns "预设售价3", while "presaleprice3" returns string.Empty
        /// because the case differs.
        /// </summary>
        public static string GetPriceSourceName(string key)
        {
            switch (key)
            {
                // Every key except TopBuyPrice is the same as the name of the const it returns.
                // Adding a price source therefore means adding both a constant and a matching
                // case.
                case "PreSalePrice1":
                    return PreSalePrice1;
                case "PreSalePrice2":
                    return PreSalePrice2;
                case "PreSalePrice3":
                    return PreSalePrice3;
                case "PreSalePrice4":
                    return PreSalePrice4;
                case "PreSalePrice5":
                    return PreSalePrice5;
                case "PreSalePrice6":
                    return PreSalePrice6;
                case "PreSalePrice7":
                    return PreSalePrice7;
                case "PreSalePrice8":
                    return PreSalePrice8;
                case "PreSalePrice9":
                    return PreSalePrice9;
                case "PreSalePrice10":
                    return PreSalePrice10;
                case "RetailPrice":
                    return RetailPrice;
                case "TopSalePrice":
                    return TopSalePrice;
                case "LowSalePrice":
                    return LowSalePrice;
                // Purchase keys stop at PreBuyPrice5, so a key such as PreBuyPrice6 reaches the
                // default.
                case "PreBuyPrice1":
                    return PreBuyPrice1;
                case "PreBuyPrice2":
                    return PreBuyPrice2;
                case "PreBuyPrice3":
                    return PreBuyPrice3;
                case "PreBuyPrice4":
                    return PreBuyPrice4;
                case "PreBuyPrice5":
                    return PreBuyPrice5;
                // The key is TopBuyPrice, so a lookup by the constant's own name,
                // PreSet_TOP_BuyPrice, matches no case and returns an empty string.
                case "TopBuyPrice":
                    return PreSet_TOP_BuyPrice;
                case "ReferCostPrice":
                    return ReferCostPrice;
                case "RecAmgSTypeSalePrice":
                    return RecAmgSTypeSalePrice;
                case "RecAmgSTypeBuyPrice":
                    return RecAmgSTypeBuyPrice;
                // Reached for null, empty or unmatched keys, since none of them equals any case
                // label. string.Empty, not null, comes back, so an empty result is the only sign
                // of a miss.
                default:
                    return string.Empty;
            }

        }

    }

}
