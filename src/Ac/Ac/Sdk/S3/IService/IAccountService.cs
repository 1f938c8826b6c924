/*
 * Declares the contract for creating an account set from CreateAccountParams, whose ApiResult
 * carries an int.
 */
using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request;

namespace Ac.Sdk.S3.IService
{
    public interface IAccountService
    {
        /// <summary>
        /// 创建账套
        /// </summary>
        /// <param name="createAccountParams">创建账套参数</param>
        /// <returns>创建账套结果</returns>
        ApiResult<int> Create(CreateAccountParams createAccountParams);
    }
}
