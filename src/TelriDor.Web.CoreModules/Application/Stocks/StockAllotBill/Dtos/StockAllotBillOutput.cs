namespace TelriDor.Web.CoreModules.Application.Stocks.StockAllotBill.Dtos
{
    /// <summary>
    /// 仓库调拨输出Dto
    /// </summary>
    public class StockAllotBillOutput
    {
    }
}
