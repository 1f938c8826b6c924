using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    /// <summary>
    /// 单据实体
    /// </summary>
    public class BorrowBillEntity : StocksModules_IndexBaseModel { }
}
