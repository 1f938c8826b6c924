/*
 * Runs one call from an ApiParameter and returns an ExecuteResult, not an ApiResultInfo.
 */
using TelriDor.Web.Api.Dto;

namespace TelriDor.Web.Api.Invoker
{
   public  interface IApiInvoker
    {
        ExecuteResult Invoke(ApiParameter apiParam);
    }
}
