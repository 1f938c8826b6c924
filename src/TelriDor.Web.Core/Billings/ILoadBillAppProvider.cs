/*
 * Loads a bill into a DTO result, keyed by the bill number id and int bill type of the input.
 */
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.Billings
{
    public interface ILoadBillAppProvider<TResult,TInput> : IBillProvider
        where TResult: IDto
        where TInput : ILoadBillDto
    {
        TResult LoadBill(TInput obj);
    }

    public interface ILoadBillDto
    {
        long BillNumberID { get; set; }

        int BillType { get; set; }
    }
}
