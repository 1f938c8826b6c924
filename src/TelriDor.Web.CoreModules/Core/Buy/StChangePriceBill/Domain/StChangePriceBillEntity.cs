/*
 * Declares StChangePriceBillEntity, a bill type with no fields and an empty constructor.
 */
using TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.StChangePriceBill.Domain
{
    public class StChangePriceBillEntity
    {
        public StChangePriceBillEntity()
        {
           
        }
    }
}
