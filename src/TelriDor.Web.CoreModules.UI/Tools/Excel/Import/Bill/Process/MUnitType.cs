/*
 * Names three unit kinds for multi-unit goods: sale, buy, stock.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 检验和获取多单位商品分系列
    /// </summary>
    public enum MUnitType
    {
        SaleUnit,
        BuyUnit,
        StockUnit
    }
}
