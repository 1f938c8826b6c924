using System.Web;
using TelriDor.Web.BillPublicService.Common.Dto;
using Newtonsoft.Json;
namespace TelriDor.Web.BillPublicService.Common.Dto.PrePrice
{    
    /// <summary>
    /// Price-type codes 4013 to 4031, in the same order as PriceNameEnum 1 to 19. For example,
    /// PreSalePrice1 is 4019 here and 7 there, so mapping between the two adds or subtracts 4012.
    /// This holds only for the shared members; the cost and recorded prices from 20 onward have no
    /// code here.
    /// </summary>
    public enum PriceEnum
    {
        PreBuyPrice1 = 4013,//预采购价一
        PreBuyPrice2 = 4014,//预采购价二
        PreBuyPrice3 = 4015,//预采购价三
        PreBuyPrice4 = 4016,//预采购价四
        PreBuyPrice5 = 4017,//预采购价五
        TopBuyPrice = 4018,//最高采购价
        PreSalePrice1 = 4019,//预销售价一
        PreSalePrice2 = 4020,//预销售价二
        PreSalePrice3 = 4021,//预销售价三
        PreSalePrice4 = 4022,//预销售价四
        PreSalePrice5 = 4023,//预销售价五
        PreSalePrice6 = 4024,//预销售价六
        PreSalePrice7 = 4025,//预销售价七
        PreSalePrice8 = 4026,//预销售价八
        PreSalePrice9 = 4027,//预销售价九
        PreSalePrice10 = 4028,//预销售价十
        RetailPrice = 4029,//零售价
        TopSalePrice = 4030,//最高销售价
        LowSalePrice = 4031,//最低销售价
    }

    /// <summary>
    /// Ordinal price names. Values 1 to 19 mirror PriceEnum, while 20 to 24 are cost and recorded
    /// prices that exist only in this enum.
    /// </summary>
    public enum PriceNameEnum
    {
        PreBuyPrice1 = 1,//预采购价一
        PreBuyPrice2 = 2,//预采购价二
        PreBuyPrice3 = 3,//预采购价三
        PreBuyPrice4 = 4,//预采购价四
        PreBuyPrice5 = 5,//预采购价五
        TopBuyPrice = 6,//最高采购价
        PreSalePrice1 = 7,//预销售价一
        PreSalePrice2 = 8,//预销售价二
        PreSalePrice3 = 9,//预销售价三
        PreSalePrice4 = 10,//预销售价四
        PreSalePrice5 = 11,//预销售价五
        PreSalePrice6 = 12,//预销售价六
        PreSalePrice7 = 13,//预销售价七
        PreSalePrice8 = 14,//预销售价八
        PreSalePrice9 = 15,//预销售价九
        PreSalePrice10 = 16,//预销售价十
        RetailPrice = 17,//零售价
        TopSalePrice = 18,//最高销售价
        LowSalePrice = 19,//最低销售价
        GoodsCostPrice = 20,//商品成本价
        ReferCostPrice = 21,//参考成本价
        RecPrice = 22,//已记采购价
        CostAvePrice = 23,//平均成本价
        RecSalePrice = 24,//已记销售价
    }
}
