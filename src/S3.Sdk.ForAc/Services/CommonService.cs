/*
 * Looks up the load URL for a bill type through the selector utilities and returns it as the
 * metadata of an SDK result.
 */
using S3.Sdk.ForAc.Interface;
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;

namespace S3.Sdk.ForAc.Services
{
    public class CommonService : ICommonService
    {
        public SdkResult<BillLoadUrl> GetLoadUrl(int billtype)
        {
            var sr = new SdkResult<BillLoadUrl>();
            var url = TelriDor.Web.CommonModules.Selectors.SelectorUtilsService.GetLoadUrl(billtype);

            // Copies the name, type, URL, width and height into the SDK's own model.
            sr.MetaData = new BillLoadUrl(url.BillName, url.BillType, url.Url, url.Width, url.Height);
            return sr;
        }
    }
}
