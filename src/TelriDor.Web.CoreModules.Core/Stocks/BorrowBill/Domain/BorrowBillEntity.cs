/*
 * An empty bill entity, held as the current entity by BorrowBillDomainService and passed into
 * BorrowBillDomainValidator.
 */
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.BorrowBill.Domain
{
    /// <summary>
    ///借入单实体
    /// </summary>
    public class BorrowBillEntity
    {
        /// <summary>
        /// The parameterless constructor does no work, and instances carry no state.
        /// </summary>
        public BorrowBillEntity()
        { }
    }
}
