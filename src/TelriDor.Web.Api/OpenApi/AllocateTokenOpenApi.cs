/*
 * Issues an access token for an API application. The caller's key is checked against the cached
 * secret, then employee and account rows from the tenant and master databases fill an
 * ApiUserToken, which tokenHelper turns into a token. The token and its expiry are then written to
 * the tenant's Api_Info row and to the cached ApiInfo. A single expiry string feeds the MD5 input,
 * the stored date and the token's Expire value, so all three agree. Any exception becomes a
 * TOKEN_ISSUE_FAIL response.
 */
using Galbenia.Dependency;
using Galbenia.Web.Api;

using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Models.MasterDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ApiResponse = Galbenia.Web.Api.ApiResponse;
using ApiCode = Galbenia.Web.Api.ApiCode;

namespace TelriDor.Web.Api.OpenApi
{
    /// <summary>
    /// Resolved by the name in this attribute; the empty AnalyzeToken override lets requests reach
    /// Execute without an existing token.
    /// </summary>
    [IocServiceNamedAttribute("FXAPI.ALLOCATETOKEN")]
    public class AllocateTokenOpenApi : OpenBaseApi, ITransientDependency
    {

        protected override void AnalyzeToken(ApiParameter apiParameter)
        {
            //分发Token ，不需要验证Token
        }


        protected override ApiResponse Execute(ApiParameter apiParameter)
        {

            var sqlDbContextFactory = new SqlDbContextFactory(new ConnectionStringProvider());


            using (var db = sqlDbContextFactory.CreateFxMaster())
            {
                try
                {
                    // The supplied AppKey must equal the cached ApiInfo.AppSecret exactly
                    // (ordinal, case-sensitive string Equals); a null AppKey throws here and the
                    // catch turns it into TOKEN_ISSUE_FAIL.
                    if (!apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret))
                    {
                        return new ApiResponse(ApiCode.ERROR, "身份验证失败（应用程序Key不匹配）！");
                    }

                    // Expiry is 360 days past local server time, formatted once and reused for
                    // hashing, storing, returning and parsing.
                    string token_expire_date = DateTimeExtensions.LongDateFormatCN(DateTime.Now.AddDays(360));
                    //生成VerifyToken
                    string verify_basekey = $"{apiParameter.ApiInfo.AppID}{apiParameter.ApiInfo.AppSecret}{token_expire_date}";
                    // The verify token is the MD5 of AppID, AppSecret and the expiry string,
                    // joined with no separators.
                    string verify_token = JalviTec.Standard.Encrypt.md5.MD5Utils.GetCustomMD5(verify_basekey);

                    // A database name cannot be passed as a SQL parameter inside an identifier, so
                    // it is bracket-quoted below with every ] doubled; a null name becomes empty.
                    string dbName = (apiParameter.ApiInfo.DBName ?? "").Replace("]", "]]");

                    var sb = new StringBuilder();
                    // The IF EXISTS guard runs the cross-database SELECT only when @dbname names
                    // an existing database; TOP 1 keeps at most one login row for the employee.
                    sb.Append($@"
                            if EXISTS (select 1 from sys.databases where name =@dbname)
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
                                    FROM [{dbName}].dbo.Sys_LoginUser l INNER JOIN  [{dbName}].dbo.Bas_Employee e ON l.eid=e.eid
                                    where l.EID=@EID
                            END ");

                    var sqlParms = new SqlDbParameters();
                    sqlParms.Add("@EID", apiParameter.UserId);
                    sqlParms.Add("@dbname", apiParameter.ApiInfo.DBName);

                    // When no row matches, an empty ApiUserToken is used, so a token is still
                    // issued with only the account fields filled in.
                    var currentUser = db.Query<ApiUserToken>(sb.ToString(), sqlParms).FirstOrDefault() ?? new ApiUserToken();

                    string masterSqlQuery = @"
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

                    var mst_sqlParms = new SqlDbParameters();
                    mst_sqlParms.Add("@dbname", apiParameter.ApiInfo.DBName);

                    var accountInfo = db.Query<AccountList_Model>(masterSqlQuery, mst_sqlParms).FirstOrDefault() ?? new AccountList_Model();



                    // All fields must be set before GenerateToken, which builds the token from
                    // this object; IsLoginOpManage is always false for tokens issued here.
                    currentUser.CompanyID = accountInfo.CompanyID;
                    currentUser.DataBase = apiParameter.ApiInfo.DBName;
                    currentUser.IsActived = accountInfo.Actived;
                    currentUser.IsLoginOpManage = false;
                    currentUser.AccountID = accountInfo.ID;
                    currentUser.AccountCode = accountInfo.ACode;
                    currentUser.AccountName = accountInfo.AName;
                    currentUser.ConnectionString = ConnectionUtils.GetConnectionString(apiParameter.ApiInfo.DBName);
                    currentUser.YunCID = accountInfo.YunCID;
                    currentUser.Expire = tokenHelper.GetTimeStamp(token_expire_date.LongDatetime("yyyy-MM-dd HH:mm:ss"));
                    currentUser.VerifyToken = verify_token;

                    string accessToken = tokenHelper.GenerateToken(currentUser);

                    // Only the row whose AppID and AppSecret match the request is updated; the
                    // affected count is not checked, so a missing row still leads to success.
                    string sqlText = $"UPDATE [{dbName}].dbo.Api_Info SET Token=@token,TokenExpireDate=@tokenexpiredate WHERE AppID=@appid AND AppSecret=@appsecret";

                    var sqlParms_Update = new SqlDbParameters();
                    sqlParms_Update.Add("@token", accessToken);
                    sqlParms_Update.Add("@tokenexpiredate", token_expire_date);
                    sqlParms_Update.Add("@appid", apiParameter.AppID);
                    sqlParms_Update.Add("@appsecret", apiParameter.AppKey);
                    db.Execute(sqlText, sqlParms_Update);

                    IDictionary<string, object> okMsg = new Dictionary<string, object> { { "token", accessToken }, { "tokenexpiredate", token_expire_date } };

                    //更新缓存
                    apiParameter.ApiInfo.Token = accessToken;
                    apiParameter.ApiInfo.TokenExpireDate = token_expire_date.LongDatetime("yyyy-MM-dd HH:mm:ss");
                    // ApiInfo's Token and TokenExpireDate are set before UpdateAppInfo is called
                    // with the company name, account name and app ID.
                    ApiInfoCache.UpdateAppInfo(apiParameter.CompanyName, apiParameter.AccountName, apiParameter.AppID);

                    return new ApiResponse(ApiCode.SUCCESS, "分发Token成功！", okMsg);
                }
                catch (Exception ex)
                {
                    // Database, hashing and token failures all end here, and the exception object
                    // is passed into the response.
                    return new ApiResponse(ApiCode.TOKEN_ISSUE_FAIL, "分发Token异常，请确认后重试！", ex);
                }
            }

        }

    }
}
