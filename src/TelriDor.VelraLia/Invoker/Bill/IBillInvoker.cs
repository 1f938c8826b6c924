/*
 * One-method contract: Invoke takes no arguments and returns an ExecuteResult.
 */
using TelriDor.VelraLia.Dto;

namespace TelriDor.VelraLia.Invoker.Bill
{
    public interface IBillInvoker
    {
        ExecuteResult Invoke();
    }
}
