/*
 * Handles the binding call for an app. The base pipeline first validates, decrypts and
 * signature-checks the request, and this class skips the token check. It then confirms the app
 * secret and the account name, reads the client's public key from the JSON body, and confirms that
 * the AppID/secret pair exists in the account database's Api_Info table. Next it builds a login
 * payload from the requested user and the master account list and issues a token valid for 360
 * days. It stores the token, the expiry and the client key in Api_Info, refreshes the in-memory
 * ApiInfo and its cache, and returns the server-side keys and the token to the caller.
 */
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Api;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Binding;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.ApiInfoModel.Dtos;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Api.OpenApi
{
    /// <summary>
    /// 绑定公钥
    /// </summary>
    [IocServiceNamed("FXAPI.APIBINDING")]
    public class ApiBindingOpenApi : OpenBaseApi, ITransientDependency
    {

        /// <summary>
        /// Overrides the base token check with a no-op, so an app can bind before it holds any
        /// token. The base signature and AppSecret checks still apply.
        /// </summary>
        protected override void AnalyzeToken(ApiParameter apiParameter)
        {
            //无需身份验证，因为需授权相关信息
        }
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            #region ------------------------------- 请求授权起验证 ------------------------------

            // ApiInfo was filled by ParsingValidation during Invoke_Before. This is an exact,
            // case-sensitive comparison of the request's AppKey with the cached secret.
            if (!apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret))
            {
                return new ApiResponse(ApiCode.FXAPI1004, "身份验证失败（应用程序密钥AppSecret不匹配）！");
            }

            // AccountName is later used as part of the cache key passed to
            // ApiInfoCache.UpdateAppInfo.
            if (string.IsNullOrEmpty(apiParameter.AccountName))
            {
                return new ApiResponse(ApiCode.FXAPI0101, "缺失账套名称！");
            }

            // Body holds the decrypted content, or the raw content when unencrypted. A null body
            // becomes an empty string, which deserializes to null and falls into the missing-key
            // response below.
            ApiBindingRequest req = JsonConvert.DeserializeObject<ApiBindingRequest>(apiParameter.Body ?? string.Empty);
            if (req == null || string.IsNullOrEmpty(req.ClientPublickey))
            {
                return new ApiResponse(ApiCode.FXAPI0016, "请求业务clientpublickey参数缺失！");
            }

            //更新公钥内存
            apiParameter.ApiInfo.ClientPublicKey = req.ClientPublickey;

            // Confirms the AppID and AppKey pair in the account database's own Api_Info table, not
            // just in the cache. The database name is placed into the text, while the IDs are sent
            // as parameters.
            string appApiSql = string.Format("SELECT count(1) as rcount FROM [{0}].dbo.Api_Info WHERE AppID=@appid AND AppSecret=@appkey ",
                apiParameter.ApiInfo.DBName);
            int rCount = 0;

            var factory = new SqlDbContextFactory(new ConnectionStringProvider());
            using (var ac = factory.CreateFxMaster())
            {
                rCount = ac
                    .Query<int>(appApiSql, new
                    {
                        appid = apiParameter.AppID,
                        appkey = apiParameter.AppKey
                    })
                    .FirstOrDefault();
            }
            // A count of zero means the pair is not stored, so binding stops with FXAPI0016 before
            // any token is issued.
            if (rCount <= 0)
            {
                return new ApiResponse(ApiCode.FXAPI0016, "Api请求身份验证失败！失败原因：找不到授权的APPID");
            }

            #endregion

            // The expiry is fixed at 360 days from the server's local time and kept as a formatted
            // string. That same string feeds the hash, the Expire timestamp, the stored
            // TokenExpireDate and the response.
            string expireDate = DateTime.Now.AddDays(360).LongDateFormatCN();
            // VerifyToken hashes the concatenation of AppID, AppSecret and the expiry string. For
            // example, AppID "a1" and secret "s1" give "a1s1" followed by the date text, so any
            // change to the expiry text changes the hash.
            string verifyToken = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(string.Format("{0}{1}{2}", apiParameter.ApiInfo.AppID, apiParameter.ApiInfo.AppSecret, expireDate));

            using (var dbContext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().CreateFxMaster())
            {
                try
                {
                    StringBuilder sqlLogins = new StringBuilder();
                    // The login lookup runs only if a database with that name exists. Its selected
                    // columns are mapped onto ApiUserToken by name.
                    sqlLogins.AppendFormat(@"
                            if EXISTS (select 1 from sys.databases where name ='{0}')
                            BEGIN
                                    SELECT Top 1
                                                   e.typeid as etypeid
                                                    ,e.eid as userid
                                                    ,e.fullname
                                                    ,e.usercode
                                                    ,l.isapp
                                                    ,l.iserp
                                                    ,l.ispos
                                                    ,l.issys
                                                    ,e.[sid]
                                    FROM [{1}].dbo.Sys_LoginUser l INNER JOIN  [{2}].dbo.Bas_Employee e ON l.eid=e.eid
                                    where l.EID=@EID
                            END ", apiParameter.ApiInfo.DBName, apiParameter.ApiInfo.DBName, apiParameter.ApiInfo.DBName);

                    // UserId from the request selects the employee. When no row comes back, an
                    // empty ApiUserToken is used, so a token is still built from default user
                    // fields.
                    var loginInfoDto = dbContext
                        .Query<ApiUserToken>(sqlLogins.ToString(), new { EID = apiParameter.UserId })
                        .FirstOrDefault() ?? new ApiUserToken();

                    string execSql = @"
                                SELECT   [id]
                                              ,aguid
                                              ,acode
                                              ,aname
                                              ,dbname
                                              ,isnull(companyid,0) as companyid
                                              ,display
                                              ,displayorder
                                              ,actived
                                              ,createtime
                                              ,yuncid
                                FROM [dbo].[FMD_AccountList]
                                WHERE   DBName=@dbname";
                    // Account metadata is read from the master FMD_AccountList by database name.
                    // CompanyID defaults to 0 through isnull, and an unknown database yields a
                    // default model.
                    var acctDbModel = dbContext
                        .Query<TelriDor.Web.Models.MasterDB.AccountList_Model>(execSql, new { dbname = apiParameter.ApiInfo.DBName })
                        .FirstOrDefault() ?? new TelriDor.Web.Models.MasterDB.AccountList_Model();

                    loginInfoDto.CompanyID = acctDbModel.CompanyID;
                    loginInfoDto.DataBase = apiParameter.ApiInfo.DBName;
                    loginInfoDto.IsActived = acctDbModel.Actived;
                    loginInfoDto.IsLoginOpManage = false;
                    loginInfoDto.AccountID = acctDbModel.ID;
                    loginInfoDto.AccountCode = acctDbModel.ACode;
                    loginInfoDto.AccountName = acctDbModel.AName;
                    loginInfoDto.ConnectionString = TelriDor.DbConnection.ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName);
                    loginInfoDto.YunCID = acctDbModel.YunCID;
                    // Expire parses the expiry string back with the yyyy-MM-dd HH:mm:ss pattern,
                    // so this relies on LongDateFormatCN producing text in that shape.
                    loginInfoDto.Expire = tokenHelper.GetTimeStamp(expireDate.LongDatetime("yyyy-MM-dd HH:mm:ss"));
                    loginInfoDto.VerifyToken = verifyToken;

                    var token = tokenHelper.GenerateToken(loginInfoDto);

                    // Persists the token, the expiry and the client key for the same
                    // AppID/AppSecret pair checked earlier. The context's current transaction is
                    // passed along with the parameters.
                    execSql = string.Format(@"UPDATE [{0}].dbo.Api_Info SET Token=@token,TokenExpireDate=@tokenexpiredate, ClientPublicKey=@clientpublickey WHERE AppID=@appid AND AppSecret=@appkey", apiParameter.ApiInfo.DBName);
                    dbContext.Execute(execSql, new
                    {
                        clientpublickey = req.ClientPublickey
                        , appid = apiParameter.AppID,
                        appkey = apiParameter.AppKey,
                        token = token,
                        tokenexpiredate = expireDate
                    }, dbContext.Transaction);

                    // The response hands the caller the server public key, the app secret, the AES
                    // key and IV, the new token and its expiry, plus the identifiers used in later
                    // calls.
                    IDictionary<string, object> dict = new Dictionary<string, object>()
                    {
                        { "serverpublickey",apiParameter.ApiInfo.ServerPublicKey},
                        { "appkey",apiParameter.ApiInfo.AppSecret},
                         {"aeskey",apiParameter.ApiInfo.AESKey},
                         {"aesiv",apiParameter.ApiInfo.AESIV},
                        { "token",token},
                        {"tokenexpiredate",expireDate},
                        {"yuncid",apiParameter.ApiInfo.YunCID},
                        {"aguid",apiParameter.ApiInfo.AGuid},
                        {"dbname",apiParameter.ApiInfo.DBName}
                    };

                    //更新Token内存
                    apiParameter.ApiInfo.ClientPublicKey = req.ClientPublickey;
                    // The in-memory ApiInfo is updated only after the database write.
                    // UpdateAppInfo is then asked to refresh the cached entry for this company,
                    // account and AppID.
                    apiParameter.ApiInfo.Token = token;
                    apiParameter.ApiInfo.TokenExpireDate = expireDate.LongDatetime("yyyy-MM-dd HH:mm:ss");
                    TelriDor.Web.Api.Configurations.ApiInfoCache.UpdateAppInfo(apiParameter.CompanyName, apiParameter.AccountName, apiParameter.AppID);

                    return new ApiResponse(ApiCode.FXAPI0001, "绑定接口成功！", dict);
                }
                catch (Exception ex)
                {
                    // Any failure in the token steps is logged and turned into FXAPI0022 carrying
                    // the exception message. Earlier validation failures return their own codes
                    // and never reach this point.
                    Log.Error(ex);
                    return new ApiResponse(ApiCode.FXAPI0022, $"绑定接口异常！失败原因：{ex.Message}");
                }
            }
        }
    }
}
