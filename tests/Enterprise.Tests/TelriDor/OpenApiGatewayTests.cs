/*
 * Sends a posted form through ApiGateway and reads the JSON it writes to the response. Call builds
 * the request, points the static HttpContextHelper at it with a MemoryStream as the response body,
 * runs the gateway and parses what was written. The tests check two refusals that come before
 * dispatch, and a call that gets as far as reading the app's record from the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json.Linq;
using TelriDor.Web.Api;
using TelriDor.Web.Api.Dto;
using Xunit;
using Enterprise.Tests.TelriDorBasicConfig;

namespace Enterprise.Tests.TelriDorApi
{
    /// <summary>
    /// The 2.0 gateway as the program reaches it: a posted form read, checked, dispatched through
    /// ApiBootstrapper's ApiController20 and written back as JSON. The databases are on 127.0.0.1:1.
    /// </summary>
    [Collection("ContentRoot")]
    public class OpenApiGatewayTests
    {
        /// <summary>
        /// Builds a form POST that carries the app credentials, method name, version, sign type, a
        /// fixed sign, the current timestamp and empty JSON content.
        /// </summary>
        private static JObject Call(string httpMethod, string version, string methodName)
        {
            var context = new DefaultHttpContext();
            context.Request.Method = httpMethod;
            context.Request.ContentType = "application/x-www-form-urlencoded";
            context.Request.Form = new FormCollection(new Dictionary<string, StringValues>
            {
                { "appid", "app1" }, { "appkey", "secret1" }, { "methodname", methodName }, { "version", version },
                { "isencry", "false" }, { "signtype", "md5" }, { "sign", "0123456789ABCDEF0123456789ABCDEF" },
                { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "content", "{}" }
            });
            var body = new MemoryStream();
            context.Response.Body = body;
            // The helper is static, so each call replaces the context that other code in the
            // process sees; this is why the class runs in the non-parallel collection.
            global::Galbenia.Web.HttpContextHelper.Configure(new HttpContextAccessor { HttpContext = context }, new Microsoft.AspNetCore.DataProtection.EphemeralDataProtectionProvider());
            new ApiGateway().Initialize();
            // The response is read only after Initialize returns; an empty body would make the
            // parse throw.
            return JObject.Parse(System.Text.Encoding.UTF8.GetString(body.ToArray()));
        }

        [Fact]
        public void TheGatewayRefusesAGetAndTheRetiredVersionBeforeAnyDispatch()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                var get = Call("GET", "2.0", "fxapi.ptype.getlist");
                // A GET with a valid version is refused with code MethodType.
                Assert.Equal("MethodType", (string)get["Code"]);

                var old = Call("POST", "1.0", "fxapi.ptype.getlist");
                // A POST naming version 1.0 is refused with VersionError.
                Assert.Equal("VersionError", (string)old["Code"]);
            }
        }

        [Fact]
        public void ACallGoesThroughTheAppCheckToTheMasterDatabase()
        {
            using (BasicConfigBoot.LoggedIn())
            {
                // Registers the API methods on the bootstrapper so that a valid call has something
                // to dispatch to.
                ApiBootstrapper.Instance.Register();
                // the app's row is read from FMD_ApiInfo before the method runs: here the connection fails
                var result = Call("POST", "2.0", "fxapi.allocatetoken");
                Assert.Equal(ApiCode.ExceptionError.ToString(), (string)result["Code"]);
                // The failure reaches the client as ExceptionError, with the error text in
                // Content, instead of as a thrown exception.
                Assert.False(string.IsNullOrEmpty((string)result["Content"]));
            }
        }
    }
}
