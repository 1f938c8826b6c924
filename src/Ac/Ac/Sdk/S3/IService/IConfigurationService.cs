using Tallenex.Sdk.S3.Model;
using Ac.Sdk.S3.Model;
using Ac.Sdk.S3.Model.Request;
using System.Collections.Generic;

namespace Ac.Sdk.S3.IService
{
    /// <summary>
    /// 账套配置接口
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// 设置账套配置
        /// </summary>
        /// <param name="databaseName">数据库名</param>
        /// <param name="accountId">账套id</param>
        /// <param name="acConfigParams">配置参数</param>
        ApiResult<bool> SetAcConfig(string databaseName, long accountId, AcConfigParams acConfigParams);

        /// <summary>
        /// 获取账套配置
        /// </summary>
        /// <param name="databaseName">数据库名</param>
        /// <param name="configKeys">配置Key</param>
        ApiResult<Dictionary<string, string>> GetAcConfig(string databaseName, string[] configKeys);

        /// <summary>
        /// 加密狗变更通知
        /// </summary>
        /// <param name="companyID">账套id</param>
        ApiResult<bool> DogNumberChangeNotice(long companyID);
    }
}
