/*
 * Declares StBackBillEntity, a bill type with no fields and an empty constructor.
 */
using TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.StBackBill.Domain
{
    public class StBackBillEntity
    {
        public StBackBillEntity()
        {
           
        }
    }
}
