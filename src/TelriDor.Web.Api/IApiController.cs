/*
 * Exposes a single synchronous call that turns an ApiParameter into an ApiResultInfo.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api
{
   public  interface IApiController
    {
        ApiResultInfo Invoke(ApiParameter apiParameter);
    }
}
