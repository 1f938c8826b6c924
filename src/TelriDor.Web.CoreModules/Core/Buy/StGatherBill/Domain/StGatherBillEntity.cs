/*
 * Declares StGatherBillEntity, a bill type with no fields and an empty constructor.
 */
using TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.StGatherBill.Domain
{
    public class StGatherBillEntity
    {
        public StGatherBillEntity()
        {
           
        }
    }
}
