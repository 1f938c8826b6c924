/*
 * Runs a two-step single sign-on handshake. A non-GET request from a whitelisted referer carries
 * an RSA-encrypted UserInput JSON; a login check runs, and on success a GUID token is stored in
 * the static loginUser map and returned encrypted. A later GET sends that token back in __Params.
 * The GET takes the token out of the map, rejects it after one minute, performs the real login and
 * redirects to the matching page. Every path ends the response in the finally block, and failures
 * in the POST path come back as LoginResultData JSON.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Galbenia.Logging;
using TelriDor.Web.Core.Config;
using TelriDor.Web.Config;
using TelriDor;
using TelriDor.Web.Logins;
using Newtonsoft.Json;
using TelriDor.Web.FrameWorks.Utils;

namespace TelriDor.Web
{
    public class ssologin : IHttpHandler,IRequiresSessionState
    {
        /// <summary>
        /// Shared instance used by DoPostRequest; the token map is static, so all handler instances
        /// see the same pending logins anyway.
        /// </summary>
        public static readonly ssologin Instance = new ssologin();

        /// <summary>
        /// 程序映射的 /ssologin.ashx 请求
        /// </summary>
        public void DoPostRequest(Microsoft.AspNetCore.Http.HttpContext context)
        {
            ProcessRequest(context);
        }

        /// <summary>
        /// 登陆页的地址
        /// </summary>
        public static string address
        {
            get
            {
                // Read on every access, so a change to the configured login URL takes effect
                // without restart.
                return AppConfig.Current.LoginWebUrl;
            }
        }

        private static Uri Address
        {
            get
            {
                return new Uri(address);
            }
        }
        /// <summary>
        /// 客户端URL的域名或者IP地址集合
        /// </summary>
        private static string[] WhiteList { get; set; } = new[]
        {
            "portal.example",
            "192.168.102.199",
            "www.staging.example"
        };

        /// <summary>
        /// Key：Guid的 N ,Value：具体入参
        /// </summary>
        private static ConcurrentDictionary<string, UserInput> loginUser = new ConcurrentDictionary<string, UserInput>();

        /// <summary>
        /// Yields an empty string when the request, its server variables or the Referer header is
        /// missing, so the whitelist check fails rather than throws.
        /// </summary>
        private string getHTTP_REFERER(HttpContext context)
        {
            if (context.Request == null)
            {
                return "";
            }

            if (context.Request.ServerVariables == null)
            {
                return "";
            }

            return context.Request.ServerVariables["HTTP_REFERER"] ?? "";
        }

        private static bool IsWhiteListedHost(string url)
        {
            Uri uri;
            // A missing or relative referer fails absolute parsing and is treated as not
            // whitelisted.
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }

            // Only the host part is compared, ignoring case, scheme, port and path; a subdomain of
            // a listed host does not match.
            return WhiteList.Any(s => string.Equals(uri.Host, s, StringComparison.OrdinalIgnoreCase));
        }

        private string getHTTP_ORIGIN(HttpContext context)
        {
            if (context.Request == null)
            {
                return "";
            }

            if (context.Request.ServerVariables == null)
            {
                return "";
            }

            return context.Request.ServerVariables["HTTP_ORIGIN"] ?? "";
        }

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    var txt = context.Request.QueryString["__Params"];
                    // Undoes transport changes to the token: query decoding turns '+' into spaces,
                    // and JSON serialization may add quotes and escaping backslashes.
                    var postDataBody = RSAUtils.RSADecrypt(context.Server.UrlDecode(txt).Replace("\\", "").Replace(" ", "+").Trim('"'));
                    var input = loginUser.GetValueOrDefault(postDataBody);
                    // Removing the entry makes a token single-use; TryRemove also overwrites
                    // input, leaving it null when the token was unknown or already redeemed.
                    loginUser.TryRemove(postDataBody, out input);
                    if (input == null)
                    {
                        context.Response.Redirect(address);
                    }

                    // The token is valid for one minute from LoginDateTime in UTC; if
                    // LoginDateTime is t, a GET arriving after t plus 60 seconds is sent back to
                    // the login address.
                    if (DateTime.UtcNow > input.LoginDateTime.AddMinutes(1))
                    {
                        context.Response.Redirect(address);
                    }

                    var obj = new Login();
                    // The same rule as the POST branch picks the path: op-manage login only when
                    // the type matches opmanagelogin and AText is blank, so a token always replays
                    // into the login kind it was issued for.
                    if (input.LoginType.ToLowerEquals("opmanagelogin") && input.AText.IsNullOrWhiteSpace())
                    {
                        var result = obj.SaasOpManageLogin(input);
                        if (!result.IsSuccess())
                        {
                            context.Response.Redirect(address);
                        }
                        context.Response.Redirect("FxOpManage/ManagementPage.gspx");
                    }
                    else
                    {
                        var result = obj.SaasUserLogin(input);
                        if (result.Code != "SUCCESS")
                        {
                            context.Response.Redirect(address);
                        }

                        // In SaaS mode a user whose period is still 0 is sent to set up a period
                        // before reaching the main page.
                        if (MasterConfigSettings.IsSaas && UserConfigSetting.Period == 0)
                        {
                            context.Response.Redirect("PeriodSet.gspx");
                        }

                        context.Response.Redirect("Main.gspx");
                    }
                }
                else
                {
                    // CORS headers are added before the referer check, so even a rejection
                    // response carries them.
                    context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                    context.Response.AddHeader("Access-Control-Allow-Methods", " OPTIONS,POST,GET ");
                    context.Response.AddHeader("Access-Control-Allow-Headers", "x-requested-with,content-type");
                    var white = IsWhiteListedHost(getHTTP_REFERER(context));
                    if (!white)
                    {
                        context.Response.AddHeader("content-type", "application/json");
                        context.Response.Write(new LoginResultData("Authentication_Error","未通过服务端域名或者IP地址验证").ToJsonString());
                        return;
                    }
                    // Dumps every server variable only when debug logging is on.
                    if (Log.IsDebugEnabled)
                    {
                        foreach (var key in context.Request.ServerVariables.AllKeys)
                        {
                            Log.Debug($"context.Request.ServerVariables[{key}]：{context.Request.ServerVariables[key]}");
                        }
                    }
                    var postDataBody = "";
                    try
                    {
                        // Decryption failures are reported as RSA_ERROR; a body that decrypts but
                        // is not valid UserInput JSON falls through to the outer catch as
                        // Server_Error.
                        postDataBody = RSAUtils.RSADecrypt(context.Request.Form["_postData"]);
                    }
                    catch (Exception e)
                    {
                        Log.Error($"RSA_ERROR：{e.Message}", e);
                        context.Response.AddHeader("content-type", "application/json");
                        context.Response.Write(new LoginResultData("RSA_ERROR","解密参数时异常").ToJsonString());
                        return;
                    }
                    // An empty or whitespace-only decrypted body is rejected before
                    // deserialization.
                    if (string.IsNullOrWhiteSpace(postDataBody))
                    {
                        context.Response.AddHeader("content-type", "application/json");
                        context.Response.Write(new LoginResultData("POST_ERROR","请求参数为空").ToJsonString());
                        return;
                    }

                    var input = JsonConvert.DeserializeObject<UserInput>(postDataBody);
                    object ret;
                    if (input.LoginType.ToLowerEquals("opmanagelogin") && input.AText.IsNullOrWhiteSpace())
                    {
                        ret = SaasOpManageIfLogin(input);
                    }
                    else
                    {
                        ret = SaasIfLogin(input);
                    }

                    context.Response.AddHeader("content-type", "application/json");
                    context.Response.Write(ret.ToJsonString());
                }
                return;
            }
            catch (Exception e)
            {
                Log.Error($"Server_Error：{e.Message}", e);
                context.Response.AddHeader("content-type", "application/json");
                context.Response.Write(new LoginResultData("Server_Error", e.Message).ToJsonString());
            }
            finally
            {
                // Runs on every path, including the early returns, so nothing else is written
                // after this handler.
                context.Response.End();
            }
        }

        /// <summary>
        /// On a SUCCESS check, a 32-hex-digit GUID (format N, no hyphens) becomes the map key, and
        /// its encrypted form is returned in ResultData for the client's later GET; entries leave
        /// the map only when a GET redeems them.
        /// </summary>
        private LoginResultData SaasOpManageIfLogin(UserInput input)
        {
            var ret = new Login();
            var result = ret.SaasOpManageIfLogin(input);
            if (result.Code == "SUCCESS")
            {
                var guid = Guid.NewGuid().ToString("N");
                result.ResultData = RSAUtils.RSAEncrypt(guid);
                loginUser.TryAdd(guid, input);
            }
            return result;
        }

        /// <summary>
        /// User-login counterpart of SaasOpManageIfLogin, using the same token creation and
        /// storage.
        /// </summary>
        private LoginResultData SaasIfLogin(UserInput input)
        {
            var ret = new Login();
            var result = ret.SaasIfLogin(input);
            if (result.Code == "SUCCESS")
            {
                var guid = Guid.NewGuid().ToString("N");
                result.ResultData = RSAUtils.RSAEncrypt(guid);
                loginUser.TryAdd(guid, input);
            }
            return result;
        }

        public bool IsReusable
        {
            get
            {
                // False tells ASP.NET not to reuse this handler instance for other requests.
                return false;
            }
        }
    }
}
