/*
 * Checks that the two push SDKs post a signed JSON notice and report success only when the
 * answer's code is 0. Settings serves both SDK config interfaces with the LocalServer URL as
 * XOP_Url and a fixed key and secret. After each send, AssertSignedPost rebuilds the expected md5
 * sign from the query and body the server received.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using TelriDor.PushMessageSDK;
using QQD = TelriDor.PushMessageSDK.QQD;
using QuanQD = TelriDor.QuanQDSDK;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 015 and 016 post a signed notice to the order platform (XOP_Url) and read its {code} answer.
    /// </summary>
    [Collection("sdk")]
    public class PushMessageClientTests
    {
        private sealed class Settings : IPushMessageSDKConfig, QuanQD.IQuanQDSDKConfig
        {
            public string Url;
            public Dictionary<string, string> Load() => new Dictionary<string, string> { ["XOP_Url"] = Url, ["AppKey"] = "key1", ["AppSecret"] = "secret1" };
        }

        private static string Md5(string text)
        {
            // Convert.ToHexString gives upper-case hex, so the sign in the query is compared in
            // upper case.
            return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static void AssertSignedPost(LocalServer server, string json)
        {
            Assert.Equal("POST", server.Method);
            Assert.Equal(json, server.Body);
            Assert.Equal("key1", server.Query["app_key"]);
            // The signed text is the secret, then each parameter name and value in name order
            // (app_key, format, sign_method, timestamp, v), then the body, then the secret again;
            // the timestamp is taken from the request as sent.
            string signed = "secret1app_keykey1formatjsonsign_methodmd5timestamp" + server.Query["timestamp"] + "v1.0" + json + "secret1";
            Assert.Equal(Md5(signed), server.Query["sign"]);
        }

        /// <summary>
        /// The three answers are a success, an error code, and a body that is not JSON, which
        /// counts as a failure.
        /// </summary>
        [Theory]
        [InlineData("{\"code\":0}", true)]
        [InlineData("{\"code\":40001,\"errorMessage\":\"sign error\"}", false)]
        [InlineData("<html>bad gateway</html>", false)]
        public void PushMessageSdkSignsTheNoticeAndReadsTheCode(string answer, bool expected)
        {
            using (var server = new LocalServer { Answer = answer })
            {
                PushMessageSDKConfig.RegisterImp(new Settings { Url = server.Url });
                bool sent = new SendPostMessage().QQDSendMessage(7, "draft", "post", billType: 11, omstype: 1, isErp: 1);
                Assert.Equal(expected, sent);
                // GetBasData rebuilds the body the SDK should have sent for the same arguments, so
                // it can be compared with what the server received.
                string json = new QQD.BasInfoService().GetBasData(7, "draft", "post", 11, 1, 1);
                AssertSignedPost(server, json);
            }
        }

        [Fact]
        public void QuanQDSdkSignsTheNoticeAndReadsTheCode()
        {
            using (var server = new LocalServer { Answer = "{\"code\":0}" })
            {
                QuanQD.QuanQDSDKConfig.RegisterImp(new Settings { Url = server.Url });
                Assert.True(new QuanQD.SendPostMessage().QQDSendMessage(9, "goodssku", "add"));
                AssertSignedPost(server, "{ \"biztype\": \"goodssku\"}");
                // Changing Answer on the running server makes the next send read code 1 and return
                // false.
                server.Answer = "{\"code\":1,\"errorMessage\":\"no\"}";
                Assert.False(new QuanQD.SendPostMessage().QQDSendMessage(9, "goodssku", "add"));
            }
        }
    }
}
