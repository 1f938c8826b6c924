using System.Collections.Generic;
using Tallenex.Sdk.S3.Model.Request;
using Tallenex.Sdk.S3.Model;
using Tallenex.Sdk.S3.Model.Response;

namespace Tallenex.Sdk.S3
{
    /// <summary>
    /// 凭证服务
    /// </summary>
    public interface IVoucherService
    {
        /// <summary>
        /// 生成凭证
        /// </summary>
        /// <param name="createVoucherParams">凭证参数</param>
        /// <returns>凭证号数据集</returns>
        ApiResult<List<string>> CreateVouchers(CreateVoucherParams createVoucherParams);

        /// <summary>
        /// 查询凭证状态
        /// </summary>
        /// <param name="statusParams">状态参数</param>
        /// <returns>总账获取凭证状态的数据集</returns>
        ApiResult<VoucherInfo> GetStatus(VoucherStatusParams statusParams);

        /// <summary>
        /// 批量生成凭证
        /// </summary>
        /// <param name="billNumberIds">单据类型 -> 单据ID</param>
        /// <returns>生成失败的单据及原因，一张单据一条</returns>
        ApiResult<List<string>> BatchCreateVouchers(Dictionary<int, long[]> billNumberIds);
    }
}
