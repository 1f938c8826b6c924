/*
 * Declares the lookup that returns a bill's load address for a bill type, wrapped in an SdkResult.
 */
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;

namespace S3.Sdk.ForAc.Interface
{
    public interface ICommonService
    {
        SdkResult<BillLoadUrl> GetLoadUrl(int billtype);
    }
}
