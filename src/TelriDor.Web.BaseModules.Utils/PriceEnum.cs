/*
 * Identifies price kinds by fixed consecutive numeric codes, 4013 through 4031; PriceNameSetUtils
 * keeps a configured price-name row only when its ID equals one of these codes.
 */
namespace TelriDor.Web.BaseModules.Utils
{
    public enum PriceEnum
    {
        PreBuyPrice1 = 4013,
        PreBuyPrice2 = 4014,
        PreBuyPrice3 = 4015,
        PreBuyPrice4 = 4016,
        PreBuyPrice5 = 4017,
        TopBuyPrice = 4018,
        PreSalePrice1 = 4019,
        PreSalePrice2 = 4020,
        PreSalePrice3 = 4021,
        PreSalePrice4 = 4022,
        PreSalePrice5 = 4023,
        PreSalePrice6 = 4024,
        PreSalePrice7 = 4025,
        PreSalePrice8 = 4026,
        PreSalePrice9 = 4027,
        PreSalePrice10 = 4028,
        RetailPrice = 4029,
        TopSalePrice = 4030,
        LowSalePrice = 4031
    }
}
