/*
 * Reissues an app's token. It first verifies AppKey against AppSecret, RSA-decrypting it when
 * IsEncry is set, and then requires the caller's Token to equal the stored one. A new token,
 * expiry and AES key are generated with the same formula as AllocateToken and written to
 * FMD_ApiInfo in a transaction. Errors roll back and return RefreshTokenException.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Api.Configurations;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Text;
using JalviTec.Standard.Encrypt.md5;

namespace TelriDor.Web.Api.Token
{
    public class RefreshToken
    {
        public RefreshToken()
        {
        }

        public ExecuteResult RefreshTokenInvoke(ApiParameter apiParameter)
        {
            var fa = IocInstance.Resolve<IDbContextFactory>();
            using (var da = fa.CreateFxMaster())
            {
                try
                {
                    da.BeginTransaction();
                    bool flag = true;
                    // When IsEncry is set, AppKey is decrypted with the server's private key
                    // before comparison; otherwise it is compared as sent.
                    if (apiParameter.IsEncry)
                    {
                        flag = RSA.Dncrypt(apiParameter.ApiInfo.ServerPrivateKey, apiParameter.AppKey).Equals(apiParameter.ApiInfo.AppSecret);

                    }
                    else
                    {
                        flag = apiParameter.AppKey.Equals(apiParameter.ApiInfo.AppSecret);
                    }

                    if (!flag)
                    {
                        return new ExecuteResult(ApiCode.AppSecretError, "身份验证失败（应用程序Key不匹配）！");
                    }
                    // Only the exact stored token is accepted, and expiry is not checked, so an
                    // expired token can still be refreshed; a null Token throws here and ends in
                    // the catch with RefreshTokenException rather than TokenError.
                    if (!apiParameter.Token.Equals(apiParameter.ApiInfo.Token))
                    {
                        return new ExecuteResult(ApiCode.TokenError, "过期Token不匹配！");
                    }
                    // The fresh GUID string replaces the stored AESKey and is returned to the
                    // caller through ExecuteResult.
                    var aeskey = Guid.NewGuid().ToString();
                    DateTime tkExpireDate = DateTime.Now.AddDays(360);
                    string tokenexpiredate = tkExpireDate.LongDateFormatCN();
                    // The token is the hyphen-separated uppercase hex of the MD5Utils hash of
                    // AppID + AppSecret + expiry, e.g. "3F-A0-…"; calling ToString on the expiry
                    // string leaves it unchanged.
                    var token = BitConverter.ToString(MD5Utils.Create().ComputeHash(Encoding.UTF8.GetBytes(apiParameter.AppID + apiParameter.ApiInfo.AppSecret + tokenexpiredate.ToString())));
                    // Filtering on AppSecret too means only the row whose secret was verified
                    // above is rewritten.
                    string sql = "UPDATE dbo.FMD_ApiInfo SET Token=@token,TokenExpireDate=@tokenexpiredate,AESKey=@aeskey WHERE AppID=@appid AND AppSecret=@appsecret";
                    var paramter = new SqlDbParameters();
                    paramter.Add("@token", token);
                    paramter.Add("@tokenexpiredate", tokenexpiredate);
                    paramter.Add("@aeskey", aeskey);
                    paramter.Add("@appid", apiParameter.AppID);
                    paramter.Add("@appsecret", apiParameter.ApiInfo.AppSecret);
                    da.Execute(sql, paramter, da.Transaction);

                    JObject jsondata = new JObject();
                    jsondata.Add("token", token);
                    jsondata.Add("tokenexpiredate", tokenexpiredate);
                    var data = jsondata.ToString(Newtonsoft.Json.Formatting.None);
                    da.Commit();
                    return new ExecuteResult(ApiCode.SUCCESS, "刷新Token成功！", aeskey, apiParameter, data);

                }
                catch
                {
                    // Rollback is attempted only when a transaction was opened, since
                    // BeginTransaction may itself have failed.
                    if (da.HasBeginTransaction())
                    {
                        da.Rollback();
                    }
                    return new ExecuteResult(ApiCode.RefreshTokenException, "刷新Token异常，请确认后重试！");
                }

            }



        }
    }
}
