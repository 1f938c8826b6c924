/*
 * Checks RalvoriaClient's request shapes and answer handling against one LocalServer held in
 * static fields for the whole class. Each test sets Status and Answer before its call, then reads
 * the method, path, query, headers and body the server saw. Sig is checked as the lower-case hex
 * md5 of the app id, secret, Time and Random joined in that order.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Mibenia.Ralvoria.SDK.Nfx40;
using Xunit;

namespace Enterprise.Tests.Sdk
{
    /// <summary>
    /// 027's client signs each call with AppId, Time, Random and Sig headers and reads a {code, msg, data} answer.
    /// InitClient keeps its first host for the whole process, so these tests share one server.
    /// </summary>
    [Collection("sdk")]
    public class RalvoriaClientTests
    {
        private static readonly LocalServer server = new LocalServer();
        private static readonly RalvoriaClient client = RalvoriaClient.InitClient(server.Url, "app1", "secret1");

        [Fact]
        public void GetTokenSendsASignedQueryAndReadsTheToken()
        {
            server.Answer = "{\"code\":200,\"data\":{\"Access_Token\":\"tok\",\"Expires_At\":99}}";
            var token = client.GetToken("13800000000", "pw123456", out string msg);
            Assert.Equal("tok", token.Access_Token);
            Assert.Equal("", msg);
            Assert.Equal("GET", server.Method);
            Assert.Equal("/Api/Auth/BuildToken", server.Path);
            Assert.Equal("13800000000", server.Query["LoginName"]);
            Assert.Equal("app1", server.Headers["AppId"]);
            string signed = "app1secret1" + server.Headers["Time"] + server.Headers["Random"];
            // ToHexString gives upper case, so the hash is lowered to match the header.
            Assert.Equal(System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed))).ToLower(), server.Headers["Sig"]);
        }

        [Fact]
        public void DeletedFilePostsTheIdsWithTheTokenAndReportsTheRefusal()
        {
            server.Status = 401;
            server.Answer = "{\"code\":401,\"msg\":\"token expired\",\"data\":false}";
            bool deleted = client.DeletedFile("tok", new List<string> { "f1", "f2" }, out string msg);
            // Status goes back to 200 straight after the call, so the shared server does not
            // answer the other test with 401.
            server.Status = 200;
            Assert.False(deleted);
            Assert.Contains("token expired", msg);
            Assert.Equal("POST", server.Method);
            Assert.Equal("/v1.1/GfxFile/DeletedFile", server.Path);
            // The ids travel in the body as a FileIds array, and the token as a Bearer
            // Authorization header.
            Assert.Equal("{\"FileIds\":[\"f1\",\"f2\"]}", server.Body);
            Assert.Equal("Bearer tok", server.Headers["Authorization"]);
        }
    }
}
