/*
 * Sends requests to the mini-program backend whose address MiniProgramBase supplies, with a bearer
 * token from MiniProgramBase.GetToken. GetQRCodeAsync and ARAPSendBillAsync both build a payload
 * from the logged-in session: user AGuid, database, and the account and company names looked up in
 * the master database. They add the AppId and AppSecret that the caller must set on the instance
 * first, serialize the payload to JSON, URL-encode it and send it as a form body. The JSON reply
 * is deserialized into CgibinQrcodeCreateResponse or SendResponse. Each call is blocking and opens
 * its own HttpClient and database contexts.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.MiniProgram;
using Newtonsoft.Json;

namespace TelriDor.Web.CommonModules.Wx
{
    // 表示接收createqrcode接口返回值的结果（https://developers.weixin.qq.com/miniprogram/dev/server/API/qrcode/api_createqrcodelimit.html）
    public class CgibinQrcodeCreateResponse
    {
        /// <summary>
        /// Nullable, so a reply without expire_seconds deserializes to null instead of 0.
        /// </summary>
        public int? expire_seconds { get; set; }
        public string ticket { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Not nullable, so a reply that omits errcode deserializes to 0.
        /// </summary>
        public int errcode { get; set; }
        public string errmsg { get; set; }
    }

    /// <summary>
    /// Reply shape of the SendARAPMessage endpoint; result stays an untyped object because its
    /// content is not fixed here.
    /// </summary>
    public class SendResponse
    {
        public object result { get; set; }
        public string code { get; set; }
    }

    // 生成小程序码的类型
    public class SceneParam
    {

        // 类型
        public string Type { get; set; }
        // 二维码上的信息
        public string AGuid { get; set; }
        // 配置消息推送时，在微信公众平台服务器配置页面填的应用服务器地址。当配置过应用服务器且信息校验正确时，微信公众平台会发送消息(完整的账号名称)
        public string Url { get; set; }
        // 当前服务消息来自哪一份账套。完整的账套名称
        public string DBName { get; set; }
        // 账户名称
        public string AccountName { get; set; }
        // 公司名称
        public string CompanyName { get; set; }
        // 公众平台上申请的账户的appId
        public string AppId { get; set; }
        // 公众平台上申请的账户的appSecret
        public string AppSecret { get; set; }
    }

    /// <summary>
    /// Inherits SceneParam, so one serialized object carries the session and app fields together
    /// with the bill fields.
    /// </summary>
    public class SendArApBillParam : SceneParam
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set;}
        public string Content { get; set; }
        public string QueryParams { get; set; }
        public decimal InitTotal { get; set; }
        public decimal Total { get; set; }
        public string OpenID { get; set; }
        public long QueryMsgID { get; set; }
        public int BID { get; set; }
        public string BFullName { get; set; }
    }

    public class WxService
    {
        /// <summary>
        /// 公众平台上申请的账户的appId
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        /// 公众平台上申请的账户的appSecret
        /// </summary>
        public string AppSecret { get; set; }

        /// <summary>
        /// Looks up the account name in the master database by the session's AccountId.
        /// QueryFirstOrDefault yields null when no row matches, and that null then goes into the
        /// payload.
        /// </summary>
        public string GetAccountName()
        {
            using (IDbContext sysDb = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@AccountId", SessionManager.AccountId());
                var accountName = sysDb.QueryFirstOrDefault<string>("select AName from FMD_AccountList A where ID = @AccountId", p);
                return accountName;
            }
        }

        /// <summary>
        /// Same pattern as GetAccountName, but by the session's CompanyID against FMD_Company.
        /// </summary>
        public string GetCompanyName()
        {
            using (IDbContext sysDb = IocInstance.Resolve<IDbContextFactory>().CreateFxMaster())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@companyid", SessionManager.CompanyID);
                var accountName = sysDb.QueryFirstOrDefault<string>("select fullname from FMD_Company A where ID = @companyid", p);
                return accountName;
            }
        }

        /// <summary>
        /// Runs synchronously: client.Send blocks until the backend answers. AppId and AppSecret
        /// must be set beforehand, because they go both into the scene JSON and into the form
        /// fields.
        /// </summary>
        public CgibinQrcodeCreateResponse GetQRCodeAsync(string fromurl)
        {
            string apiAddress = MiniProgramBase.GetMiniProgramAddress();
            SceneParam param = new SceneParam();
            // ARAPSendBillAsync sets the same Type value.
            param.Type = "s";
            param.AGuid = SessionManager.GetLoginUserInfo().AGuid;
            param.Url = fromurl;
            param.DBName = SessionManager.DataBase;
            param.AccountName = GetAccountName();
            param.CompanyName = GetCompanyName();
            param.AppId = AppId;
            param.AppSecret = AppSecret;
            var json = JsonConvert.SerializeObject(param);
            var scene = json;                                          // 自定义信息，可以填写诸如识别用户身份的


            // 获取json串
            scene = System.Web.HttpUtility.UrlEncode(scene);

            string url = apiAddress + "/api/notify/getqrcode";
            string token = MiniProgramBase.GetToken();

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage();

                    request.Method = HttpMethod.Get;
                    request.RequestUri = new Uri(url);
                    // The token is sent as "bearer " plus the value returned by
                    // MiniProgramBase.GetToken.
                    request.Headers.Add("Authorization", "bearer " + token);

                    string reqstr = string.Empty;
                    reqstr += "appid=" + AppId;
                    reqstr += "&AppSecret=" + AppSecret;
                    // The body is built by hand as the form fields appid, AppSecret and scene.
                    // Only scene has been URL-encoded.
                    reqstr += "&scene=" + scene;

                    // The form body is attached to a GET request, so the backend has to read the
                    // body of a GET.
                    var reqContent = new StringContent(reqstr, Encoding.UTF8, "application/x-www-form-urlencoded");

                    request.Content = reqContent;

                    byte[] payload = System.Text.Encoding.UTF8.GetBytes(reqstr);

                    // The synchronous HttpClient.Send is used, so the calling thread waits here
                    // for the full response.
                    HttpResponseMessage response = client.Send(request);

                    Stream respStream = response.Content.ReadAsStream();

                    using (StreamReader r = new StreamReader(respStream))
                    {
                        String resString = r.ReadToEnd();


                        // 获取响应结果
                        var result = JsonConvert.DeserializeObject<CgibinQrcodeCreateResponse>(resString);

                        return result;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                // A WebException is rewrapped with a fixed message, and the original stays
                // available as InnerException.
                throw new Exception("微信接口调用失败", ex);
            }
        }


        /// <summary>
        /// Builds a fresh parameter object instead of forwarding inputParam. The session fields and
        /// the service's AppId and AppSecret therefore replace whatever scene values the caller put
        /// in inputParam, and only the bill fields are copied across.
        /// </summary>
        public SendResponse ARAPSendBillAsync(string fromurl, SendArApBillParam inputParam)
        {
            string apiAddress = MiniProgramBase.GetMiniProgramAddress();
            SendArApBillParam param = new SendArApBillParam();

            
            param.Type = "s";
            param.AGuid = SessionManager.GetLoginUserInfo().AGuid;
            param.DBName = SessionManager.DataBase;
            param.AccountName = GetAccountName();
            param.CompanyName = GetCompanyName();
            param.Url = fromurl;
            param.StartDate = inputParam.StartDate;
            param.EndDate = inputParam.EndDate;
            param.Content = inputParam.Content;
            param.QueryParams = inputParam.QueryParams;
            // A whole-number decimal is cast to int and back, which drops its scale. 100.00m
            // becomes 100m, while 12.50m keeps its value because it fails the equality test. A
            // value outside the int range throws OverflowException at the cast, before any request
            // is sent.
            if (inputParam.InitTotal == (int)inputParam.InitTotal)
            {
                param.InitTotal = (int)inputParam.InitTotal;
            }
            else {
                param.InitTotal = inputParam.InitTotal;
            }
            // The same scale-dropping rule applies to Total: 300.0m becomes 300m.
            if (inputParam.Total == (int)inputParam.Total)
            {
                param.Total = (int)inputParam.Total;
            }
            else
            {
                param.Total = inputParam.Total;
            }
            param.OpenID = inputParam.OpenID;
            param.BID = inputParam.BID;
            param.BFullName = inputParam.BFullName;
            param.AppId = AppId;
            param.AppSecret = AppSecret;
            param.QueryMsgID = inputParam.QueryMsgID;


            var json = JsonConvert.SerializeObject(param);
            var scene = json;                                          // 自定义信息，可以填写诸如识别用户身份的


            // 获取json串
            scene = System.Web.HttpUtility.UrlEncode(scene);

            // The same send pattern as GetQRCodeAsync, pointed at the SendARAPMessage endpoint.
            string url = apiAddress + "/api/notify/SendARAPMessage";
            string token = MiniProgramBase.GetToken();

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpRequestMessage request = new HttpRequestMessage();

                    request.Method = HttpMethod.Get;
                    request.RequestUri = new Uri(url);
                    request.Headers.Add("Authorization", "bearer " + token);

                    string reqstr = string.Empty;
                    // The whole payload travels as a single form field named param, holding the
                    // URL-encoded JSON.
                    reqstr += "param=" + scene;

                    var reqContent = new StringContent(reqstr, Encoding.UTF8, "application/x-www-form-urlencoded");

                    request.Content = reqContent;

                    byte[] payload = System.Text.Encoding.UTF8.GetBytes(reqstr);

                    HttpResponseMessage response = client.Send(request);

                    Stream respStream = response.Content.ReadAsStream();

                    using (StreamReader r = new StreamReader(respStream))
                    {
                        String resString = r.ReadToEnd();


                        // 获取响应结果
                        var result = JsonConvert.DeserializeObject<SendResponse>(resString);

                        return result;
                    }
                }
            }
            catch (System.Net.WebException ex)
            {
                throw new Exception("微信接口调用失败", ex);
            }
        }

    }
}
