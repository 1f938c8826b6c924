/*
 * Handles the binding call that registers a client's public key. It checks the request signature
 * and confirms the app secret. It then stores the client public key and a newly generated AES key
 * against the app row, and replies with the server public key and the app secret. The update runs
 * in a transaction on the master connection and is committed only after the reply JSON is built.
 * Any exception rolls it back and returns a generic binding error. The generated AES key goes back
 * to the caller inside the ExecuteResult.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Validation;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace TelriDor.Web.Api.Binding
{
    public class ApiBinding
    {
        public ApiBinding()
        {
        }

        public ExecuteResult ApiBindingInvoke(ApiParameter apiParameter)
        {
            // Only the signature is checked here, because ApiController sends this path past its
            // interceptor validation hooks.
            ValidationResult validationResult = new SignValidation().Validate(apiParameter);
            if (validationResult.IsFailed())
            {
                return new ExecuteResult(validationResult.Code, validationResult.Message);
            }


            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                try
                {
                    dbContext.BeginTransaction();
                    // Compares the secret sent by the client with the stored one. If ApiInfo or
                    // AppSecret is null, the exception is caught below and turned into the binding
                    // error.
                    if (!apiParameter.AppSecret.Equals(apiParameter.ApiInfo.AppSecret))
                    {
                        return new ExecuteResult(ApiCode.AppSecretError, "身份验证失败（应用程序Key不匹配）！");
                    }

                    //生成AESKey 
                    string aesKey = Guid.NewGuid().ToString();

                    //更新客户端公钥和应用id和AESKey

                    Dictionary<string, object> parameterValues = JsonConvert.DeserializeObject<Dictionary<string, object>>(apiParameter.Content ?? string.Empty);
       
                    //检查必要参数
                    if (parameterValues == null || parameterValues.Count() == 0 || !parameterValues.Keys.Contains("clientpublickey") || string.IsNullOrEmpty(parameterValues.GetValue<string>("clientpublickey")))
                    {
                        // Content must be a JSON object with a non-empty clientpublickey field;
                        // text that is not valid JSON throws and ends in the catch instead.
                        return new ExecuteResult(ApiCode.ContentIsEmpty, "请求业务参数缺失！");
                    }

                    string clientPublicKey = parameterValues.GetValue<string>("clientpublickey");
                    //ClientPublicKey\AESKey
                    string sql = @"UPDATE dbo.FMD_ApiInfo SET ClientPublicKey=@clientpublickey,AESKey=@aeskey WHERE AppID=@appid AND AppSecret=@appsecret";
                    SqlDbParameters sqlDbParameters = new SqlDbParameters();
                    sqlDbParameters.Add("@clientpublickey", clientPublicKey);
                    sqlDbParameters.Add("@aeskey", aesKey);
                    sqlDbParameters.Add("@appid", apiParameter.AppId);
                    sqlDbParameters.Add("@appsecret", apiParameter.ApiInfo.AppSecret);
                    // The WHERE clause matches both AppID and the stored secret, so a row is
                    // updated only when the request AppId belongs to that secret.
                    dbContext.Execute(sql, sqlDbParameters, dbContext.Transaction);



                    JObject jsonRObject = new JObject();
                    //API服务器公钥
                    jsonRObject.Add("serverpublickey", apiParameter.ApiInfo.ServerPublicKey);


                    string appSecretMD5 = apiParameter.ApiInfo.AppSecret;

                    //根据API服务器公钥加密
                    if (apiParameter.IsEncry)
                    {
                        // When the request is marked encrypted, the secret is returned
                        // RSA-encrypted with the server public key instead of in plain form.
                        appSecretMD5 = RSA.Encrypt(apiParameter.ApiInfo.ServerPublicKey, appSecretMD5);
                    }
                    jsonRObject.Add("appsecret", appSecretMD5);

                    string json = jsonRObject.ToString(Newtonsoft.Json.Formatting.None);
                    // Commit comes after the JSON is built, so a failure while building the reply
                    // still rolls back the key update.
                    dbContext.Commit();
                    return new ExecuteResult(ApiCode.SUCCESS, "绑定接口成功！", aesKey, apiParameter, json);
                }
                catch (Exception)
                {
                    // Rollback runs only if a transaction was actually opened, since
                    // BeginTransaction itself may be what threw.
                    if (dbContext.HasBeginTransaction())
                    {
                        dbContext.Rollback();
                    }
                    return new ExecuteResult(ApiCode.ApiBindingException, "绑定接口异常，请确认后重试！");
                }
            }
            
        }
    }
}
