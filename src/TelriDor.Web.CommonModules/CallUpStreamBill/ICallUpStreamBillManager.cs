/*
 * Parameterless Execute returns an ICallUpStreamDto, the same type the data provider's Result
 * yields.
 */
using TelriDor.Web.Models;


namespace TelriDor.Web.CommonModules.CallUpStreamBill
{
    public interface ICallUpStreamBillManager
    {
        ICallUpStreamDto Execute();
    }
}
