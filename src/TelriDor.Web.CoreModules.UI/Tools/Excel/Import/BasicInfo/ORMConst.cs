namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.BasicInfo
{
    /// <summary>
    /// Constants the import checks (CheckHelper) compare with.
    /// </summary>
    public static class ORMConst
    {
        public static class PROPERTY_PRICE_TRACK
        {
            public static class PriceTrackInfo
            {
                /// <summary>
                /// Whose price a price row is: 0 the settlement partner's sale price, 1 the trading
                /// partner's buy price (the price import's priceobj).
                /// </summary>
                public enum PriceObjType
                {
                    SalePrice = 0,
                    BuyPrice = 1,
                }
            }
        }

        public static class UserID
        {
            /// <summary>
            /// The administrator's EID, whom the partner and warehouse rights checks skip.
            /// </summary>
            public const int Boss = 2;
        }

        public static class PROPERTY_BASIC
        {
            /// <summary>
            /// The side of an operator's lowest discount: the bills' discount check reads the sale
            /// minimum for 2, the buyer's for any other value.
            /// </summary>
            public enum TypeInfo
            {
                TransSale = 2,
            }
        }
    }
}
