using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain
{
    /// <summary>
    /// 单据实体
    /// </summary>
    public class LendBackBillEntity : StocksModules_IndexBaseModel { }
}
