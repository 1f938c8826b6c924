/*
 * Links the current company to a cloud print service from a page that requires login. Initialize
 * puts the stored print company name and ID into the page context under "source". Bind checks an
 * existing account and Reg creates one. Both read the server URL and app keys from master config,
 * sign a JSON POST with a nonce-based hash, and on success hand an ID and name to SaveData, which
 * writes them back to the user config table.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Logging;
using Galbenia.Web.Ajax;
using Galbenia.Web.GraspCloundPrint;
using Galbenia.Web.Script;
using Galbenia.Web.Utils;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Utils;
using TelriDor.Web.OpManage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.GraspCloundInfo
{

    [NeedLogin]
    public class RegisterGraspClound : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // The keys "tel" and "userid" are the same ones Bind and Reg read from their row. Note
            // that "tel" carries the company name and "userid" carries the company ID.
            IHashObject source = new HashObject();
            var tel = UserConfigSetting.PrintCompanyName;
            var userid = UserConfigSetting.PrintCompanyID;
            source["tel"] = tel;
            source["userid"] = userid;

            this.Context["source"] = source;
        }

        /// <summary>
        /// Succeeds only when both the outer response and its inner result report success. It then
        /// stores the ID and name as submitted, not values returned by the server.
        /// </summary>
        [WebMethod]
        public ResultMessageData Bind(IHashObject row)
        {
            var result = new ResultMessageData();
            try
            {
                var url = MasterConfigSettings.PrintServer;
                var appSecretKey = MasterConfigSettings.PrintAppSecretKey;//注册密钥
                var appPulicKey = MasterConfigSettings.PrintAppPublicKey;  //公钥
                // If any of the three settings is missing or blank, an error is returned before
                // any request is built.
                if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(appSecretKey) || string.IsNullOrWhiteSpace(appPulicKey))
                {
                    result.Error("未配置云打印访问地址,密钥(AppSecretKey),应用ID(AppPublicKey)等信息!");
                    return result;

                }

                var comID = row.GetValue<string>("userid", "");
                var comName = row.GetValue<string>("tel", "");

                var nonce = CreateNonce();
                // The hash input is the public key, then the nonce, then the secret key. The nonce
                // is also sent in plain, so the hash ties this request's nonce to the secret
                // without the secret being sent.
                var hashKey = appPulicKey + nonce + appSecretKey;

                var http = new HttpUtils();
                var parms = new Dictionary<string, string> {
                            { "appPublicKey",appPulicKey},
                            { "userName",comName},
                            { "userId",comID},
                            { "hash",GenHash(hashKey)},
                            { "nonce",nonce }
                };

                var paramData = Newtonsoft.Json.JsonConvert.SerializeObject(parms);
                var hashUrl = string.Format("{0}/ValidateUser", url);

                var r = Newtonsoft.Json.JsonConvert.DeserializeObject
                         <GraspCloundResponse<GraspCloundResponse_ValidateUser>>
                         (http.DoPost(hashUrl, paramData, "utf-8"));

                if (r.Success && r.Result.Success)
                {
                    result.Success();
                    // Persistence runs only on the success branch, so a rejected account leaves
                    // the stored config unchanged.
                    SaveData(comID, comName);
                    return result;

                }
                else
                {
                    result.Error("账号信息或公司ID不存在,请确认后重试!");
                    return result;

                }

            }
            catch (Exception ex)
            {
                // Data is cleared so the caller gets an empty payload alongside the exception
                // message.
                result.Data = "";
                result.Error(ex);

            }

            return result;
        }

        /// <summary>
        /// 注册云打印账号
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultMessageData Reg(IHashObject row)
        {
            var result = new ResultMessageData();

            try
            {
                var url = MasterConfigSettings.PrintServer;
                var appSecretKey = MasterConfigSettings.PrintAppSecretKey;//注册密钥
                var appPulicKey = MasterConfigSettings.PrintAppPublicKey;  //公钥
                if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(appSecretKey) || string.IsNullOrWhiteSpace(appPulicKey))
                {
                    result.Error("未配置云打印访问地址,密钥(AppSecretKey),应用ID(AppPublicKey)等信息!");
                    return result;

                }

                var comID = row.GetValue<string>("userid", "");
                var comName = row.GetValue<string>("tel", "");


                var nonce = CreateNonce();
                var hashKey = appPulicKey + nonce + appSecretKey;

                var http = new HttpUtils();
                // Unlike Bind, no userId is sent. The ID comes back from the service in Data.
                var parms = new Dictionary<string, string> {
                            { "appPublicKey",appPulicKey},
                            { "userName",comName},
                            { "hash",GenHash(hashKey)},
                            { "nonce",nonce }
                };

                var paramData = Newtonsoft.Json.JsonConvert.SerializeObject(parms);
                this.IocResolver.Resolve<ILogger>().Debug(string.Format("JSON:{0}", paramData));

                var hashUrl = string.Format("{0}/RegisterUser", url);
                var regData = http.DoPost(hashUrl, paramData, "utf-8");

                this.IocResolver.Resolve<ILogger>().Debug(regData);

                var r = Newtonsoft.Json.JsonConvert.DeserializeObject
                                 <GraspCloundResponse<GraspCloundResponse_RegisterUser>>
                                 (regData);
                if (!r.Success)
                {
                    result.Error("注册云打印账号失败!");
                    return result;

                }
                // A missing inner result is replaced by a fresh object, so the next line reads its
                // Success instead of dereferencing null.
                var data = r.Result ?? new GraspCloundResponse_RegisterUser();
                if (!data.Success)
                {
                    result.Error(data.Message);
                    return result;

                }

                result.Data = data.Data;
                // The ID assigned by the service, converted to a string, is stored as
                // PrintCompanyID together with the submitted name.
                SaveData(result.Data.ToString(), comName);
                result.Success();

            }
            catch (Exception ex)
            {
                this.IocResolver.Resolve<ILogger>().Error(ex);
                result.Data = "";
                result.Error(ex);

            }

            return result;
        }



        /// <summary>
        /// 保存数据存桌面系统配置
        /// </summary>
        /// <param name="comID"></param>
        /// <param name="comName"></param>
        /// <returns></returns>
        int SaveData(string comID, string comName)
        {
            // A single MERGE upserts two rows keyed by ConfigName: PrintCompanyName from @comName
            // and PrintCompanyID from @comID. Existing rows get their value updated and missing
            // ones are inserted. The method returns whatever conn.Execute reports.
            var sb = new StringBuilder();

            sb.AppendLine("MERGE  dbo.Sys_Userconfig AS Target");
            sb.AppendLine("USING (VALUES('PrintCompanyName',@comName),('PrintCompanyID',@comID)");
            sb.AppendLine(")AS Source (ConfigName, value)");
            sb.AppendLine("   ON Target.ConfigName = Source.ConfigName");
            sb.AppendLine("WHEN MATCHED THEN");
            sb.AppendLine("UPDATE SET Target.value = Source.value");
            sb.AppendLine("WHEN NOT MATCHED THEN");
            sb.AppendLine("INSERT(ConfigName, value) VALUES(Source.ConfigName, Source.value);");
            using (var conn = this.IocResolver.Resolve<DbConnection.IDbContextFactory>().Create())
            {
                // The cached user config for the current tenant and company is invalidated here,
                // before the MERGE runs on this connection.
                UserConfigSetting.InvalidateCache(SessionManager.TenantId, SessionManager.CompanyID);
                // The anonymous object's property names comName and comID supply the @comName and
                // @comID parameters.
                return conn.Execute(sb.ToString(), new { comName, comID });
            }

        }

        string CreateNonce()
        {
            // Four random bytes are read as an unsigned 32-bit integer and reduced modulo
            // 99999999, giving 0 to 99999998. The result is a decimal string without padding; for
            // example, 100000000 gives "1".
            var bytes = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return (BitConverter.ToUInt32(bytes, 0) % 99999999).ToString();
        }

        string GenHash(string hashKey)
        {
            try
            {
                using (MD5CryptoServiceProvider m = new MD5CryptoServiceProvider())
                {
                    // MD5 yields 16 bytes. This call formats bytes 4 through 11 as dash-separated
                    // hex, and the next two lines strip the dashes and lowercase the text, leaving
                    // 16 hex characters. Those characters are then UTF-8 encoded and Base64
                    // encoded, giving a 24-character string.
                    string result = BitConverter.ToString(m.ComputeHash(Encoding.Default.GetBytes(hashKey)), 4, 8);
                    result = result.Replace("-", "");
                    result = result.ToLower();

                    return Convert.ToBase64String(Encoding.UTF8.GetBytes(result));

                }

            }
            catch (Exception ex)
            {
                // On any failure the error is logged and an empty string is returned, and that
                // empty string is what gets sent as the hash.
                Log.Error(ex);
                return string.Empty;
            }
        }

    }


    /// <summary>
    /// Adds nothing to GraspCloundResponseObject and serves as the inner result type for the
    /// ValidateUser response.
    /// </summary>
    [Serializable]
    public class GraspCloundResponse_ValidateUser : GraspCloundResponseObject
    {
    }
}
