/*
 * Contract for a provider whose Result returns a list of IDto-constrained detail items.
 */
using TelriDor;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules
{
    public interface ICallUpStreamBillDetailsDataProvider<T> where T:IDto
    {
         IList<T> Result(); 
    }
}
