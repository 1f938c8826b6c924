/*
 * Exposes the bill load-URL lookup. ICommonService is resolved once at construction, and
 * GetBillUrl forwards to its GetLoadUrl through the base wrapper, or returns the not-registered
 * error result when the service could not be resolved.
 */
using Ac.Model.S3.Enum;
using Ac.Model.S3;
using S3.Sdk.ForAc.Interface;
using Ac.IBusiness.S3Service;
using S3.Sdk.ForAc.Models;
using S3.Sdk.ForAc.Response;

namespace Ac.Business.TypeS.S3Service
{
    /// <summary>
    /// Bi报表备注服务类
    /// </summary>
    public class S3BillShowService : S3BaseService, IS3BillShowService
    {
        /// <summary>
        /// 字段展示接口
        /// </summary>
        private readonly ICommonService billService;

        /// <summary>
        /// 构造方法
        /// </summary>
        public S3BillShowService()
        {
            this.billService = this.Register<ICommonService>();
        }

        /// <summary>
        /// <see cref="IS3BillShowService.GetBillUrl"/>
        /// </summary>
        public SdkResult<BillLoadUrl> GetBillUrl(int billType)
        {
            if (this.billService == null) { return this.GetNotRegisterResult<ICommonService, BillLoadUrl>(); }
            // Passing the method group makes the logged name the implementing class and its
            // GetLoadUrl method.
            return this.InvokeApiRequest<int, BillLoadUrl>(this.billService.GetLoadUrl, billType);
        }
    }
}
