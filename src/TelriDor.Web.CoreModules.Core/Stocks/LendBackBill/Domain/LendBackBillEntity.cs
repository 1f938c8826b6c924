/*
 * An empty bill entity, held as the current entity by LendBackBillDomainService and passed into
 * LendBackBillDomainValidator.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.LendBackBill.Domain
{
    /// <summary>
    /// 借还借入单实体
    /// </summary>
    public class LendBackBillEntity
    {
        /// <summary>
        /// The parameterless constructor does no work, and instances carry no state.
        /// </summary>
        public LendBackBillEntity()
        { }
    }
}
