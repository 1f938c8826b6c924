/*
 * Single parameterless Result method that hands back an ICallUpStreamDto produced by the
 * implementation.
 */
using TelriDor.Web.Models;


namespace TelriDor.Web.CommonModules.CallUpStreamBill
{

    public interface ICallUpStreamBillDataProvider
    {

        ICallUpStreamDto Result();

    }


}
