/*
 * Declares the fixed-asset bill operations. Four creators each take a filled params object and
 * return an SdkResult carrying a long. A batch delete takes a list of bill keys and returns a
 * DeletedBillResponse.
 */
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;
using System.Collections.Generic;

namespace S3.Sdk.ForAc.Interface
{
    public interface IFixedAssetsService
    {
        SdkResult<long> CreatePayAddBill(PayAddBillIndexParams payAddBillIndexParams);

        SdkResult<long> CreatePaymentBill(PaymentBillIndexParams paymentBillIndexParams);

        SdkResult<long> CreateGatherAddBill(GatheringAddBillIndexParams gatherAddBillIndexParams);

        SdkResult<long> CreateGatheringBill(GatheringBillIndexParams gatheringBillIndexParams);

        // 单据删除服务
        SdkResult<DeletedBillResponse> DeleteBills(List<BillBaseParams> billBaseParams);
    }
}
