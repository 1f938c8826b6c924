/*
 * An empty OpenApiBase subclass that declares no members of its own.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public class SelfMadeReceiveBillInvokerV20:OpenApiBase
    {
    }
}
