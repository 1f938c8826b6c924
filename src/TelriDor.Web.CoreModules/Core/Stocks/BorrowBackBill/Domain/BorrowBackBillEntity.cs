using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBackBill.Domain
{
    /// <summary>
    /// 单据实体
    /// </summary>
    public class BorrowBackBillEntity : StocksModules_IndexBaseModel { }
}
