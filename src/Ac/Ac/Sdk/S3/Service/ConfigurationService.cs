/*
 * Reads and writes financial parameters in a named account-set database and invalidates caches
 * after license or setting changes. GetAcConfig and SetAcConfig each open a new SqlSugar client
 * through GetDbClient.
 */
using Ac.Sdk.S3.IService;
using SqlSugar;
using Ac.Sdk.S3.Model;
using Ac.Core.Db.DbMasterProvider;
using Ac.Model.System;
using Tallenex.Sdk.S3.Model;
using Models;
using Ac.Core.Cache;
using Ac.Sdk.S3.Model.Request;

namespace Ac.Sdk.S3.Service;

/// <summary>
/// 系统配置接口实现
/// </summary>
public class ConfigurationService : IConfigurationService
{
    /// <summary>
    /// 加密狗修改许可通知
    /// </summary>
    /// <param name="companyID"></param>
    /// <returns></returns>
    public ApiResult<bool> DogNumberChangeNotice(long companyID)
    {
        // The cache is invalidated for any companyID; the returned flag only reports whether the
        // id is positive.
        CacheDogNumber.Invalid(companyID);
        return new ApiResult<bool>(companyID > 0);
    }

    /// <inheritdoc/>
    public ApiResult<Dictionary<string, string>> GetAcConfig(string databaseName, string[] configKeys)
    {
        if (databaseName.IsNullOrWhiteSpace())
        {
            return ApiResult<Dictionary<string, string>>.Error("databaseName参数无效");
        }
        databaseName = databaseName.Trim();

        if (configKeys == null || configKeys.Length == 0)
        {
            return ApiResult<Dictionary<string, string>>.Error("configKeys参数无效");
        }
        // Blank keys are dropped, and a list of only blanks is rejected like an empty one.
        configKeys = configKeys.Where(p => !p.IsNullOrWhiteSpace()).ToArray();
        if (configKeys.Length == 0)
        {
            return ApiResult<Dictionary<string, string>>.Error("configKeys参数无效");
        }
        var db = GetDbClient(databaseName);
        // Result keys are lower-cased, so callers look up "useasset" and not "UseAsset".
        var param = db.Queryable<Ac_Config_Financial_Parameter_Db>().Where(p => configKeys.Contains(p.ConfigKey)).ToDictionary<string>(p => p.ConfigKey.ToLower(), p => p.ConfigValue);
        return new ApiResult<Dictionary<string, string>>(param);
    }

    /// <inheritdoc/>
    public ApiResult<bool> SetAcConfig(string databaseName, long accountId, AcConfigParams acConfigParams)
    {
        if (databaseName.IsNullOrWhiteSpace())
        {
            return ApiResult<bool>.Error("databaseName参数无效");
        }
        databaseName = databaseName.Trim();
        if (acConfigParams == null)
        {
            return ApiResult<bool>.Error("acConfigParams参数无效");
        }
        // Both switches are always written, each as 1 or 0.
        var param = new List<Ac_Config_Financial_Parameter_Db>() {
            new Ac_Config_Financial_Parameter_Db(){  ConfigKey  = "UseAsset"  , ConfigValue = acConfigParams.UseAsset == true ? 1 : 0},
            new Ac_Config_Financial_Parameter_Db(){  ConfigKey  = "UseCashier"  , ConfigValue = acConfigParams.UseCashier == true ? 1 : 0}
        };
        var db = GetDbClient(databaseName);
        // Only ConfigValue is updated, matched on ConfigKey, so a key with no existing row is not
        // created.
        var returnCount = db.Updateable(param).UpdateColumns(it => it.ConfigValue).WhereColumns(it => it.ConfigKey).ExecuteCommand();
        // The cached settings for accountId are invalidated after the write, and the result is
        // true when at least one row changed.
        CacheFinancialParameterSetting.Invalid(accountId);
        return new ApiResult<bool>(returnCount > 0);
    }

    /// <summary>
    /// 根据账套名称获取数据库实现
    /// </summary>
    /// <param name="databaseName"></param>
    /// <returns></returns>
    private SqlSugarClient GetDbClient(string databaseName)
    {
        // Takes the master provider's connection info, changes only its Name to the requested
        // database, and connects to SQL Server with auto-close.
        var dbMaster = new S3DbMasterProvider();
        var dbConfig = dbMaster.GetDbConnectionInfo();
        dbConfig.Name = databaseName;
        var conString = DbManger.ToConnectionString(dbConfig);
        return new SqlSugarClient(new ConnectionConfig()
        {
            ConnectionString = conString,
            DbType = DbType.SqlServer,
            IsAutoCloseConnection = true
        });
    }
}
