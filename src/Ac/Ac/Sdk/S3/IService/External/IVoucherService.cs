using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request.External;
using Ac.Sdk.S3.Model.Response;
using Ac.Sdk.S3.Model.Response.External;
using System.Collections.Generic;

namespace Ac.Sdk.S3.IService.External
{
    /// <summary>
    /// External voucher interface; implementations report input errors through ApiResult instead of
    /// throwing.
    /// </summary>
    public interface IVoucherService
    {
        /// <summary>
        /// 根据参数查询凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ApiResult<ResponsePageData<List<ResponseVoucherQuery>>> Query(RequestVoucherQuery request);

        /// <summary>
        /// 创建单个凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ApiResult<bool> Create(RequestVoucherCreate request);

        /// <summary>
        /// 批量创建凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ApiResult<List<string>> BatchCreate(List<RequestVoucherCreate> request);

        /// <summary>
        /// 删除单个凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ApiResult<bool> Delete(RequestVoucherDelete request);

        /// <summary>
        /// 批量删除凭证
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        ApiResult<ResponseVoucherDelete> BatchDelete(RequestVoucherBatchDelete request);
    }

}
