/*
 * Four automatic posting calls keyed only by a long bill number id. The payment and gather calls
 * return BillHandleResult, while the prepay and pre variants return BillResultOutput.
 */
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public interface ICoreBillApiManager
    {
      BillHandleResult AutoPostPaymentBill(long billnumberid);

      BillResultOutput AutoPostPrePayBill(long billnumberid);

      BillHandleResult AutoPostGatherBill(long billnumberid);

      BillResultOutput AutoPostPreBill(long billnumberid);

    }
}
