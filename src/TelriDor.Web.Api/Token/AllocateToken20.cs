/*
 * Issues an app's token through IocBinding-style IOpenApi handling, comparing AppKey with
 * AppSecret as plain text. It hashes ApiInfo.AppID, AppSecret and an expiry 360 days ahead into
 * the token, stores token and expiry in FMD_ApiInfo within a transaction, then updates the
 * in-memory ApiInfo and asks ApiInfoItemsCache to refresh the app. The token and expiry return as
 * a dictionary in an ApiResponse; no AES key is produced.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.Standard.Encrypt.md5;
using TelriDor.Web.Api.Configurations;

namespace TelriDor.Web.Api.Token
{
    public class AllocateToken20 : IOpenApi
    {
        public ApiResponse Invoke(ApiParameter apiParameter)
        {
            // The factory is built here with a ConnectionStringProvider rather than resolved from
            // IocInstance.
            var fa = new SqlDbContextFactory(new ConnectionStringProvider());
            using (var da = fa.CreateFxMaster())
            {
                try
                {
                    da.BeginTransaction();

                    if (!apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret))
                    {
                        return new ApiResponse(ApiCode.AppSecretError, "身份验证失败（应用程序Key不匹配）！");//[001]
                    }

                    DateTime tkExpireDate = DateTime.Now.AddDays(360);
                    string tokenexpiredate = tkExpireDate.LongDateFormatCN();
                    // TokenValidation recomputes this same GetCustomMD5 formula from the stored
                    // expiry, so later requests validate only if the expiry string written here
                    // round-trips through TokenExpireDate unchanged.
                    var token = MD5Utils.GetCustomMD5(string.Format("{0}{1}{2}", apiParameter.ApiInfo.AppID, apiParameter.ApiInfo.AppSecret, tokenexpiredate));
                    string sql = "UPDATE dbo.FMD_ApiInfo SET Token=@token,TokenExpireDate=@tokenexpiredate WHERE AppID=@appid AND AppSecret=@appsecret";
                    var paramter = new SqlDbParameters();
                    paramter.Add("@token", token);
                    paramter.Add("@tokenexpiredate", tokenexpiredate);
                    paramter.Add("@appid", apiParameter.AppID);
                    // AppKey works as the secret parameter because the check above required it to
                    // equal AppSecret.
                    paramter.Add("@appsecret", apiParameter.AppKey);
                    da.Execute(sql, paramter, da.Transaction);

                    IDictionary<string, object> d = new Dictionary<string, object>();
                    d.Add("token", token);
                    d.Add("tokenexpiredate", tokenexpiredate);


                    da.Commit();
                    //更新Cache
                    apiParameter.ApiInfo.Token = token;
                    // The expiry string is parsed back with the pattern "yyyy-MM-dd HH:mm:ss" so
                    // the cached ApiInfo matches the value written to the database.
                    apiParameter.ApiInfo.TokenExpireDate = tokenexpiredate.LongDatetime("yyyy-MM-dd HH:mm:ss");
                    ApiInfoItemsCache.UpdateAppInfo(apiParameter.AppID);

                    return new ApiResponse(ApiCode.SUCCESS, "分发Token成功！", d);
                }
                catch (Exception ex)
                {
                    if (da.HasBeginTransaction())
                    {
                        da.Rollback();
                    }
                    return new ApiResponse(ApiCode.AllocateTokenException, "分发Token异常，请确认后重试！", ex);//[005]
                }

            }
        }

        /// <summary>
        /// Registers nothing.
        /// </summary>
        public void IocBinding(Galbenia.Dependency.IIocManager ioc)
        {
        }
    }
}
