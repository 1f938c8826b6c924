/*
 * Declares an internal class that has no fields, properties or methods.
 */
using TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos.Save;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTicket.Dtos
{
    class SelfMadeTicketBillSaveObject
    {
    }
}
