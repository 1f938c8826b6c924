namespace TelriDor.Web.CoreModules.Application.Common.PrePrice
{
    /// <summary>
    /// Codes run without gaps from 4013 to 4031: five purchase prices, the latest buy price, ten
    /// wholesale prices, then retail, latest sale and lowest market price. Inserting a value in the
    /// middle would shift any code that depends on the order.
    /// </summary>
    public enum PriceEnum
    {
        /// <summary>
        /// 采购价1
        /// </summary>
        PreBuyPrice1 = 4013,

        /// <summary>
        /// 采购价2
        /// </summary>
        PreBuyPrice2 = 4014,

        /// <summary>
        /// 采购价3
        /// </summary>
        PreBuyPrice3 = 4015,

        /// <summary>
        /// 采购价4
        /// </summary>
        PreBuyPrice4 = 4016,

        /// <summary>
        /// 采购价5
        /// </summary>
        PreBuyPrice5 = 4017,

        /// <summary>
        /// 最新买入价
        /// </summary>
        TopBuyPrice = 4018,

        /// <summary>
        /// 批发价1
        /// </summary>
        PreSalePrice1 = 4019,

        /// <summary>
        /// 批发价2
        /// </summary>
        PreSalePrice2 = 4020,

        /// <summary>
        /// 批发价3
        /// </summary>
        PreSalePrice3 = 4021,

        /// <summary>
        /// 批发价4
        /// </summary>
        PreSalePrice4 = 4022,

        /// <summary>
        /// 批发价5
        /// </summary>
        PreSalePrice5 = 4023,


        /// <summary>
        /// 批发价6
        /// </summary>
        PreSalePrice6 = 4024,


        /// <summary>
        /// 批发价7
        /// </summary>
        PreSalePrice7 = 4025,


        /// <summary>
        /// 批发价8
        /// </summary>
        PreSalePrice8 = 4026,


        /// <summary>
        /// 批发价9
        /// </summary>
        PreSalePrice9 = 4027,

        /// <summary>
        /// 批发价10
        /// </summary>
        PreSalePrice10 = 4028,

        /// <summary>
        /// 零售价
        /// </summary>
        RetailPrice = 4029,

        /// <summary>
        /// 最新卖出价
        /// </summary>
        TopSalePrice = 4030,

        /// <summary>
        /// 市场最低价
        /// </summary>
        LowSalePrice = 4031,

    }
}
