/*
 * Reissues a token for an app that already holds one. After the base pipeline's validation,
 * decryption and signature check, with token validation skipped, it requires the app secret and
 * the presented token to match the cached ApiInfo. It builds the same login payload as binding
 * with a new 360-day expiry, writes the new token and expiry to Api_Info, and updates the
 * in-memory ApiInfo and its cache. The response carries only the token and its expiry, and any
 * failure rolls back an open transaction and returns FXAPI0024.
 */
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Api;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.CoreModules.Application.ApiInfoModel.Dtos;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Api.OpenApi
{
    /// <summary>
    /// 刷新Token
    /// </summary>
    [IocServiceNamed("FXAPI.REFRESHTOKEN")]
    public class RefreshTokenOpenApi : OpenBaseApi, ITransientDependency
    {
        /// <summary>
        /// Token validation is skipped, so an expired token can still be refreshed as long as it
        /// equals the stored one.
        /// </summary>
        protected override void AnalyzeToken(ApiParameter apiParameter)
        {
            //无需身份验证，因为需授权相关信息
        }
        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            var factory = new SqlDbContextFactory(new ConnectionStringProvider());
            using (var dbContext = factory.CreateFxMaster())
            {
                try
                {
                    // Both checks sit inside the try, so an exception they throw, such as from a
                    // null Token or AppKey, is reported as FXAPI0024.
                    if (!apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret))
                    {
                        return new ApiResponse(ApiCode.FXAPI1004, "身份验证失败（应用程序Key不匹配）！");
                    }

                    // Only the token currently held in ApiInfo is accepted. Once it has been
                    // refreshed, the previous token no longer matches and cannot be refreshed
                    // again.
                    if (!apiParameter.Token.Equals(apiParameter.ApiInfo.Token))
                    {
                        return new ApiResponse(ApiCode.FXAPI0005, "过期Token不匹配！");
                    }
                    // Uses the same expiry and VerifyToken rules as binding: 360 days ahead, and a
                    // hash of AppID, AppSecret and the expiry string.
                    string expireDate = DateTime.Now.AddDays(360).LongDateFormatCN();
                    string verifyToken = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(string.Format("{0}{1}{2}", apiParameter.ApiInfo.AppID, apiParameter.ApiInfo.AppSecret, expireDate));


                    StringBuilder sqlLogins = new StringBuilder();
                    // The login lookup runs only if a database with that name exists.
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

                    // UserId from the request picks the employee whose details go into the new
                    // token. When no row comes back, an empty ApiUserToken is used.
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
                    // Account fields come from the master FMD_AccountList by database name, and
                    // defaults are used when no row is found.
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
                    // The expiry string is parsed back with the yyyy-MM-dd HH:mm:ss pattern to
                    // produce the Expire timestamp.
                    loginInfoDto.Expire = tokenHelper.GetTimeStamp(expireDate.LongDatetime("yyyy-MM-dd HH:mm:ss"));
                    loginInfoDto.VerifyToken = verifyToken;

                    var token = tokenHelper.GenerateToken(loginInfoDto);

                    // Only the token and the expiry change, so the client public key stays as
                    // binding stored it. Here the statement is run without passing a transaction.
                    execSql = string.Format(@"UPDATE [{0}].dbo.Api_Info SET Token=@token,TokenExpireDate=@tokenexpiredate WHERE AppID=@appid AND AppSecret=@appsecret", apiParameter.ApiInfo.DBName);
                    dbContext.Execute(execSql, new
                    {
                        token = token,
                        tokenexpiredate = expireDate,
                        appid = apiParameter.AppID,
                        appsecret = apiParameter.AppKey
                    });

                    // The response carries just the new token and its expiry, none of the keys
                    // that binding returns.
                    IDictionary<string, object> dict = new Dictionary<string, object>()
                        {
                            { "token",token},
                            {"tokenexpiredate",expireDate}
                        };

                    //更新Token内存
                    apiParameter.ApiInfo.Token = token;
                    // The cached ApiInfo is updated only after the database write succeeds, and
                    // then the cache entry for this company, account and AppID is refreshed.
                    apiParameter.ApiInfo.TokenExpireDate = expireDate.LongDatetime("yyyy-MM-dd HH:mm:ss");
                    TelriDor.Web.Api.Configurations.ApiInfoCache.UpdateAppInfo(apiParameter.CompanyName, apiParameter.AccountName, apiParameter.AppID);

             
                    return new ApiResponse(ApiCode.FXAPI0001, "刷新Token成功！", dict);
                }
                catch (Exception ex)
                {
                    // Rolls back only when the context reports an open transaction. The error
                    // response then includes the caught exception.
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    return new ApiResponse(ApiCode.FXAPI0024, "刷新Token异常，请确认后重试！", ex);
                }
            }
        }
    }
}
