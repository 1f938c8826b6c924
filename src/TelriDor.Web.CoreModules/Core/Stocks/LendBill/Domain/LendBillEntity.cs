using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain
{
    /// <summary>
    /// 单据实体
    /// </summary>
    public class LendBillEntity : StocksModules_IndexBaseModel { }
}
