/*
 * Declares Save and Pass for a SaleGoodsExchangeBillEntity, both returning a BillHandleResult, and
 * LoadBill returning its output by number.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain
{
    public interface ISaleGoodsExchangeBillDomainService
    {
        BillHandleResult Save(SaleGoodsExchangeBillEntity entity);

        BillHandleResult Pass(SaleGoodsExchangeBillEntity entity);

        SaleGoodsExchangeBillOutputEntity LoadBill(long billNumberID);
  
     }
}
