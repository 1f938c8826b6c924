/*
 * Invoke takes no arguments, so any input must come from the implementing object's own state.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Invoker.Bill
{
    public interface IBillInvoker
    {
        ExecuteResult Invoke();
    }
}
