using System.Collections.Generic;
using System.IO;
using System.Text;
using Enterprise.Tests.TelriDorBasicConfig;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using TelriDor.VelraLia;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Validation;
using Xunit;

namespace Enterprise.Tests.TelriDorVelraLia
{
    /// <summary>
    /// 026's API as its program reaches it: a JSON body posted to the page ApiWLTGateway.gspx, run through
    /// the controller's validations, parsed to its invoker and written back as JSON. The databases are on
    /// 127.0.0.1:1 (BasicConfigBoot).
    /// </summary>
    [Collection("ContentRoot")]
    public class VelraLiaGatewayTests
    {
        /// <summary>An account code whose database the master already named (the validation's cache).</summary>
        private class KnownAccount : ZTCodeValidation
        {
            public static void Add(string code, string dbName) { ztCodeToDBName[code] = dbName; }
        }

        private static JObject Post(string body)
        {
            var context = new DefaultHttpContext();
            context.Request.Method = "POST";
            context.Request.ContentType = "application/json";
            context.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(body));
            var output = new MemoryStream();
            context.Response.Body = output;
            global::Galbenia.Web.HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new Microsoft.AspNetCore.DataProtection.EphemeralDataProtectionProvider());
            new ApiWLTGateway().Initialize();
            return JObject.Parse(Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void TheGatewayRefusesACallWithoutMethodAndAnUnknownAccountReachesTheMasterDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var noMethod = Post("{\"ReqData\":{\"DBName\":\"A1\"}}");
                Assert.Equal((int)ApiCode.Error, (int)noMethod["ResCode"]);
                Assert.Equal("Api方法缺失！", (string)noMethod["ResMessage"]);

                // the account code is looked up in the master's FMD_AccountList first: the connection fails
                var unknown = Post("{\"Method\":\"FxVelraLia.WLTApi.GetActived\",\"ReqData\":{\"DBName\":\"A2\"}}");
                Assert.Equal((int)ApiCode.Error, (int)unknown["ResCode"]);
                Assert.StartsWith("请求异常", (string)unknown["ResMessage"]);
            }
        }

        [Fact]
        public void AKnownAccountsCallReachesItsInvokerAndTheMasterDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                ApiBootstrapper.Instance.Register();
                KnownAccount.Add("A3", "erp_3");

                var missing = Post("{\"Method\":\"FxVelraLia.WLTApi.NoSuchMethod\",\"ReqData\":{\"DBName\":\"A3\"}}");
                Assert.Equal((int)ApiCode.Error, (int)missing["ResCode"]);
                Assert.Equal("解析：请求的Method不存在！", (string)missing["ResMessage"]);

                var echo = Post("{\"Method\":\"FxVelraLia.WLTApi.Test\",\"ReqData\":{\"DBName\":\"A3\"}}");
                Assert.Equal((int)ApiCode.Success, (int)echo["ResCode"]);
                Assert.Contains("ZTDBName", (string)echo["ResData"]);

                // the invoker reads the account's state from the master database: the connection error
                var actived = Post("{\"Method\":\"FxVelraLia.WLTApi.GetActived\",\"ReqData\":{\"DBName\":\"A3\"}}");
                Assert.Equal((int)ApiCode.Error, (int)actived["ResCode"]);
                Assert.StartsWith("获取数据异常", (string)actived["ResMessage"]);
                Assert.True(((string)actived["ResMessage"]).Length > "获取数据异常".Length);
            }
        }
    }
}
