/*
 * Runs the audit-data step for sale order bills by resolving ISaleOrderBillAppService from the
 * container and letting its GenerateBillCore fill a new BillHandleResult, which is then returned.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors.Forms;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill
{
    /// <summary>
    /// The service name lets this handler be resolved by that key rather than by type.
    /// </summary>
    [IocServiceNamed("SALEORDER_VCHTYPE")]
    public class SaleOrderBillAuditDataHandler : IBillAuditDataHandler, ITransientDependency
    {
        public BillHandleResult ExecuteAuditDataHandle(long billnumberid, BillType billType, IDbContext db)
        {
            var result = new BillHandleResult();
            var saleOrderBillAppService = IocInstance.Resolve<ISaleOrderBillAppService>();
            saleOrderBillAppService.GenerateBillCore(billnumberid, billType, result);
            return result;
        }
    }
}
