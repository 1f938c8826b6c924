using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model;
using System;

namespace Ac.Sdk.S3.IService
{
    /// <summary>
    /// 核定方式接口
    /// </summary>
    public interface IDetermineTypeService
    {
        /// <summary>
        /// 是否存在成本核定类型的凭证
        /// </summary>
        /// <returns>true：存在；false：不存在</returns>
        ApiResult<bool> HasCostTypeVoucher(DateTime startDate);
    }
}
