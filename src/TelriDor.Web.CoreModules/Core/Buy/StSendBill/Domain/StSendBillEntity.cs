/*
 * Declares StSendBillEntity, a bill type with no fields and an empty constructor.
 */
using TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Buy.StSendBill.Domain
{
    public class StSendBillEntity
    {
        public StSendBillEntity()
        {
           
        }
    }
}
