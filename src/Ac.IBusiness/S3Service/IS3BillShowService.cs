/*
 * Contract that returns a bill load URL for a bill type, wrapped in SdkResult.
 */
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;

namespace Ac.IBusiness.S3Service
{
    public interface IS3BillShowService
    {
        SdkResult<BillLoadUrl> GetBillUrl(int billType);
    }
}
