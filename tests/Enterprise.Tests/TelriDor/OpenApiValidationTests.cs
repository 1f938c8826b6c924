/*
 * Exercises ValidationInterceptor20 directly on ApiParameter objects built from posted forms. Post
 * reads the form into an ApiParameter, copies Content into Body as an unencrypted call would, and
 * attaches the app's credentials. OnParsed can then check the signature over Body, and OnInvoking
 * can check the token against ApiInfo. Each refusal is an ApiException whose Code_Str names an
 * ApiCode.
 */
using System;
using System.Collections.Generic;
using JalviTec.Standard.Encrypt.md5;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using TelriDor;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.Exceptions;
using TelriDor.Web.Api.Interceptor;
using Xunit;

namespace Enterprise.Tests.TelriDorApi
{
    /// <summary>
    /// The 2.0 API's signature and token checks, through the interceptor ApiController20 runs
    /// (ValidationInterceptor20), on a request read from a posted form as the gateway reads it.
    /// </summary>
    public class OpenApiValidationTests
    {
        /// <summary>
        /// The token is optional: when it is left null, the form has no token field at all.
        /// </summary>
        private static ApiParameter Post(string method, string signType, string sign, string token = null)
        {
            var context = new DefaultHttpContext();
            context.Request.Method = "POST";
            context.Request.ContentType = "application/x-www-form-urlencoded";
            var form = new Dictionary<string, StringValues>
            {
                { "appid", "app1" }, { "methodname", method }, { "version", "2.0" }, { "isencry", "false" },
                { "signtype", signType }, { "sign", sign }, { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "content", "{\"pageindex\":1}" }
            };
            if (token != null) form.Add("token", token);
            context.Request.Form = new FormCollection(form);
            // The ASP.NET Core request is wrapped in a System.Web.HttpRequest, and ApiParameter
            // reads the form fields from it.
            var parameter = new ApiParameter(new System.Web.HttpRequest(context.Request));
            parameter.Body = parameter.Content; // as the controller does for an unencrypted call
            // The stored app record the checks compare against; tests change its public key, token
            // and expiry afterwards.
            parameter.ApiInfo = new ApiInfoDto { AppID = "app1", AppSecret = "secret1" };
            return parameter;
        }

        /// <summary>
        /// Gives the upper-case hex MD5 of the UTF-8 bytes, with BitConverter's dashes removed: 32
        /// characters.
        /// </summary>
        private static string Md5Hex(string text) =>
            BitConverter.ToString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text))).Replace("-", "");

        [Fact]
        public void TheSignatureCheckRefusesABadOrMissingSignatureOrAnUnknownSignType()
        {
            var interceptor = new ValidationInterceptor20();

            // A well-formed MD5 hex that is not the body's hash fails the signature check.
            var bad = Assert.Throws<ApiException>(() => interceptor.OnParsed(Post("fxapi.ptype.getlist", "md5", "0123456789ABCDEF0123456789ABCDEF")));
            Assert.Equal(ApiCode.SignValidateFailed.ToString(), bad.Code_Str);

            var missing = Assert.Throws<ApiException>(() => interceptor.OnParsed(Post("fxapi.ptype.getlist", "md5", "")));
            Assert.Equal(ApiCode.SignValidateFailed.ToString(), missing.Code_Str);
            // Msg carries the reason for an empty sign.
            Assert.Contains("sign 签名不能为空", missing.Msg);

            // The sign is the body's correct MD5, yet sign type sha1 is still refused, so the sign
            // type alone decides this case.
            var unknown = Assert.Throws<ApiException>(() => interceptor.OnParsed(Post("fxapi.ptype.getlist", "sha1", Md5Hex("{\"pageindex\":1}"))));
            Assert.Equal(ApiCode.SignValidateFailed.ToString(), unknown.Code_Str);

            // the body's own MD5 (either case) passes
            interceptor.OnParsed(Post("fxapi.ptype.getlist", "md5", Md5Hex("{\"pageindex\":1}").ToLowerInvariant()));

            // an RSA2 signature that the client's public key does not verify is refused
            using var rsa = System.Security.Cryptography.RSA.Create(2048);
            // 256 zero bytes, the length of a 2048-bit RSA signature, which the client's key
            // cannot verify.
            var rsaCall = Post("fxapi.ptype.getlist", "rsa2", Convert.ToBase64String(new byte[256]));
            // The client's public key is stored as base64 DER SubjectPublicKeyInfo.
            rsaCall.ApiInfo.ClientPublicKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
            Assert.Throws<ApiException>(() => interceptor.OnParsed(rsaCall));
            // The same call, now signed over the UTF-8 Body by the matching private key with
            // SHA-256 and PKCS#1 v1.5 padding, passes.
            rsaCall.Sign = Convert.ToBase64String(rsa.SignData(System.Text.Encoding.UTF8.GetBytes(rsaCall.Body),
                System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1));
            interceptor.OnParsed(rsaCall);
        }

        [Fact]
        public void TheTokenCheckRefusesAnEmptyWrongOrExpiredTokenButNotOnTheTokenCalls()
        {
            var interceptor = new ValidationInterceptor20();

            // Without a token field, OnInvoking refuses with TokenIsEmpty.
            var empty = Assert.Throws<ApiException>(() => interceptor.OnInvoking(Post("fxapi.ptype.getlist", "md5", "x")));
            Assert.Equal(ApiCode.TokenIsEmpty.ToString(), empty.Code_Str);

            // the token calls themselves need none
            interceptor.OnInvoking(Post("fxapi.allocatetoken", "md5", "x"));

            var expire = DateTime.Now.AddDays(1);
            // The token is the MD5 of app ID, secret and expiry date; stored in ApiInfo and sent
            // in the form, it passes while the date is ahead.
            var token = MD5Utils.GetCustomMD5("app1" + "secret1" + expire.LongDateFormatCN());
            var call = Post("fxapi.ptype.getlist", "md5", "x", token);
            call.ApiInfo.Token = token;
            call.ApiInfo.TokenExpireDate = expire;
            interceptor.OnInvoking(call);

            var wrong = Post("fxapi.ptype.getlist", "md5", "x", "not-the-token");
            wrong.ApiInfo.Token = token;
            wrong.ApiInfo.TokenExpireDate = expire;
            // The sent token differs from the stored one, which gives TokenError.
            Assert.Equal(ApiCode.TokenError.ToString(), Assert.Throws<ApiException>(() => interceptor.OnInvoking(wrong)).Code_Str);

            // a stored token that matches but whose date has passed
            var past = DateTime.Now.AddDays(-1);
            var oldToken = MD5Utils.GetCustomMD5("app1" + "secret1" + past.LongDateFormatCN());
            var expired = Post("fxapi.ptype.getlist", "md5", "x", oldToken);
            expired.ApiInfo.Token = oldToken;
            expired.ApiInfo.TokenExpireDate = past;
            // The sent and stored tokens match but the expiry was a day ago, which gives
            // TokenExpired.
            Assert.Equal(ApiCode.TokenExpired.ToString(), Assert.Throws<ApiException>(() => interceptor.OnInvoking(expired)).Code_Str);
        }
    }
}
