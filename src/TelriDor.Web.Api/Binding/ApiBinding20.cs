/*
 * Handles an API binding call. It checks the caller's key, reads a client public key from the JSON
 * body, and confirms the AppID and key pair exists in fmd_apiinfo. It then issues a fresh random
 * token valid for 360 days and writes the token, expiry and client key back to FMD_ApiInfo. On
 * success the response returns the server public key, AES key and IV, token and account details.
 * Each failed check returns an ApiResponse with an error code instead of throwing.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Galbenia.Logging;
using JalviTec.Standard.Encrypt.md5;
using Newtonsoft.Json;

namespace TelriDor.Web.Api.Binding
{
    /// <summary>
    /// Api用以绑定的服务类
    /// </summary>
    public class ApiBinding20 : IOpenApi
    {
        private IIocManager IocMgrs;
        public ApiResponse Invoke(ApiParameter apiParameter)
        {
            // The key sent by the caller must equal the AppSecret already loaded on ApiInfo. This
            // check runs before the body is parsed, so a mismatch never reaches the database.
            if (!apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret)) {
                return new ApiResponse(ApiCode.AppSecretError,"身份验证失败（应用程序密钥AppSecret不匹配）！");
            }

            // A null body becomes an empty string, which Json.NET deserializes to null, so a
            // missing body falls into the next check.
            ApiBindingRequest reqApiInfo = JsonConvert.DeserializeObject<ApiBindingRequest>(apiParameter.Body??string.Empty);

            if (reqApiInfo == null || string.IsNullOrEmpty(reqApiInfo.ClientPublickey))
            {
                return new ApiResponse(ApiCode.ContentIsEmpty, "请求业务clientpublickey参数缺失！");
            }

            apiParameter.ApiInfo.ClientPublicKey = reqApiInfo.ClientPublickey;

            const string sqlGetCount = "SELECT count(1) as rcount FROM fmd_apiinfo WHERE AppID=@appid AND AppSecret=@appkey ";
            var wcount = 0;

            var dbHelperService = new SqlDbContextFactory(new ConnectionStringProvider());
            using (var db = dbHelperService.CreateFxMaster())
            {
                // Counts rows where the stored AppSecret equals the caller's AppKey for this
                // AppID; a count of zero means the pair is not registered.
                wcount = db.Query<int>(sqlGetCount, new { appid = apiParameter.AppID,appkey= apiParameter.AppKey }).FirstOrDefault();
            }
            if (wcount <= 0)
            {
                return new ApiResponse(ApiCode.ContentIsEmpty, "Api请求身份验证失败！失败原因：找不到授权的APPID");
            }

            // Expiry is 360 days after the local time now. The same string goes to the database,
            // the response and the in-memory ApiInfo.
            var newExpireDate= DateTime.Now.AddDays(360).LongDateFormatCN();
            var newToken = CreateToken();

            const string sqlUpdate = "UPDATE dbo.FMD_ApiInfo SET Token=@token,TokenExpireDate=@tokenexpiredate, ClientPublicKey=@clientpublickey WHERE AppID=@appid AND AppSecret=@appkey";
            SqlDbParameters paramUpdate = new SqlDbParameters();
            paramUpdate.Add("@clientpublickey", reqApiInfo.ClientPublickey);
            paramUpdate.Add("@appid", apiParameter.AppID);
            paramUpdate.Add("@appkey", apiParameter.AppKey);
            paramUpdate.Add("@token", newToken);
            paramUpdate.Add("@tokenexpiredate", newExpireDate);
            using (var db = dbHelperService.CreateFxMaster())
            {
                try
                {
                    db.Execute(sqlUpdate, paramUpdate, db.Transaction);

                    // The dictionary is built only after Execute returns, so the client receives
                    // the keys and the new token only once the row has been updated.
                    IDictionary<string, object> retVal = new Dictionary<string,object>();
                    retVal.Add("serverpublickey", apiParameter.ApiInfo.ServerPublicKey);
                    retVal.Add("appkey", apiParameter.ApiInfo.AppSecret);
                    retVal.Add("aeskey", apiParameter.ApiInfo.AESKey);
                    retVal.Add("aesiv", apiParameter.ApiInfo.AESIV);
                    retVal.Add("token", newToken);
                    retVal.Add("tokenexpiredate", newExpireDate);
                    retVal.Add("yuncid", apiParameter.ApiInfo.YunCID);
                    retVal.Add("aguid", apiParameter.ApiInfo.AGuid);
                    retVal.Add("dbname", apiParameter.ApiInfo.DBName);
                    //reload new apiinfo to memory cache
                    apiParameter.ApiInfo.ClientPublicKey = reqApiInfo.ClientPublickey;
                    // The in-memory ApiInfo is made to match the row just written, and this
                    // happens before UpdateAppInfo is called.
                    apiParameter.ApiInfo.Token = newToken;
                    apiParameter.ApiInfo.TokenExpireDate = newExpireDate.LongDatetime();
                    ApiInfoItemsCache.UpdateAppInfo(apiParameter.AppID);
                    return new ApiResponse(ApiCode.SUCCESS, "绑定接口成功！", retVal);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    return new ApiResponse(ApiCode.ApiBindingException, string.Format("绑定接口异常！失败原因：{0}", ex.Message));
                }
            }
        }

        public void IocBinding(IIocManager ioc)
        {
            IocMgrs = ioc;
        }

        /// <summary>
        /// Returns 32 lowercase hex characters from 16 cryptographically random bytes; BitConverter
        /// produces a form like "9F-0A-..." and the dashes are removed.
        /// </summary>
        private static string CreateToken()
        {
            var bytes = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }

    [Serializable]
    public class ApiBindingRequest
    {
        public string ClientPublickey { get; set; }
    }
}
