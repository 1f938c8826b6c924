/*
 * Contract for removing the accounting records tied to business bills.
 */
using System.Collections.Generic;
using Tallenex.Sdk.S3.Model;

namespace Tallenex.Sdk.S3.Service
{
    public interface IBillDeleteService
    {
        /// <summary>
        /// Clears asset relation rows for the given IDs of one asset bill type.
        /// </summary>
        ApiResult<bool> AssetBillDelete(AssetDeleteParams billDeleteParams);

        /// <summary>
        /// 单据预删除接口
        /// </summary>
        /// <param name="billDeleteParams">参数实例</param>
        /// <returns>成功返回200</returns>
        ApiResult<bool> VoucherBillDelete(List<VoucherDeleteParams> billDeleteParams);
    }
}
