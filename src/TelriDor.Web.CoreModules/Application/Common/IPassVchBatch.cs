/*
 * Declares batch passing of BillBatchPassInfoDto. The error count defaults to zero and the error
 * number-ID list defaults to null.
 */
using System.Collections.Generic;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Common
{
    public interface IPassVchBatch
    {
        BillResultOutput BatchPass(BillBatchPassInfoDto bills, int errorcount = 0, List<long> _errorBillNumberID = null);
    }
}
