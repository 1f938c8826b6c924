/*
 * Contract for combination sale back bills: save, post, load one bill by its long ID, and load
 * detail rows. LoadBill returns the same entity type that Save and Pass accept.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain;
using System.Collections.Generic;
namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBackBill.Domain
{
    public interface ICombinationSaleBackBillDomainService
    {
        //保存
        BillHandleResult Save(CombinationSaleBackBillEntity entity);
        //过账
        BillHandleResult Pass(CombinationSaleBackBillEntity entity);

        CombinationSaleBackBillEntity LoadBill(long billNumberID);

        /// <summary>
        /// The detail rows are chosen by a single string parameter rather than a typed list, so the
        /// implementation sets the format of the ids it receives.
        /// </summary>
        List<CombinationSaleBackBillDetailEntity> LoadDetail(string ids);

    }
}
