/*
 * An empty bill entity, held as the current entity by LendBillDomainService and passed into
 * LendBillDomainValidator.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBill.Domain
{
    /// <summary>
    /// 借入单实体
    /// </summary>
    public class LendBillEntity
    {
        /// <summary>
        /// The parameterless constructor does no work, and instances carry no state.
        /// </summary>
        public LendBillEntity()
        { }
    }
}
