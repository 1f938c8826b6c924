/*
 * Declares the domain contract for the self-made material back bill. Saving comes from the
 * inherited save provider. The interface adds loading of a bill's products and materials from a
 * task bill, a pre-post check and a post-time write-back of returned quantities to the task bill.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Dogs;
using TelriDor.DbConnection;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterialBack.LoadBill;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeMaterialBack
{
    public interface ISelfMadeMaterialBackDoMainService : ISaveBillDomainProvider<Bill_SelfMadeMaterialBackIndex_Entity>
    {
        SelfMadeMaterialBackBillIndex_LoadBillDto LoadTaskBill(DomainEntityContext context, string BillNumberID, string DetailID);

        void Post_Before_CheckSelfMade(IDbContext db, PassBillIndexEntity entity);
        void Post_Write_TaskMaterialQtyBillDataHandle(IDbContext db, PassBillIndexEntity input);
    }
}
